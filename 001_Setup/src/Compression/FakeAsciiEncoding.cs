/*
 * An ASCIIEncoding whose whole-string GetBytes and whole-array GetString convert with code page
 * 858 instead of ASCII.
 */
using System.Text;

namespace Jalbebex.Deployment.Installer.Compression
{
    public sealed class FakeAsciiEncoding : ASCIIEncoding
    {
        /// <summary>
        /// Only the two overloads below use this encoding; every other member keeps the inherited
        /// ASCII behaviour.
        /// </summary>
        readonly Encoding encoding = Encoding.GetEncoding(858);

        public override byte[] GetBytes(string text)
        {
            return encoding.GetBytes(text);
        }

        public override string GetString(byte[] data)
        {
            return encoding.GetString(data);
        }
    }
}
