using System.Text;

namespace Jalbebex.Ttg.Engine.Security
{
    /// <summary>
    /// MD5 hash of texts.
    /// </summary>
    public static class Md5
    {
        /// <summary>
        /// Generates the 128 bit MD5 hash of the UTF-8 bytes of a text.
        /// </summary>
        public static byte[] Generate(string text)
        {
            return Gizmo.Security.Crypto.Md5.Generate(Encoding.UTF8.GetBytes(text));
        }
    }
}
