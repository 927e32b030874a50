/*
 * Removes, in place, each character that Path.GetInvalidFileNameChars reports from a text, and
 * leaves null unchanged.
 */
using System.IO;
using System.Linq;

namespace Jalbebex.Ttg.Engine.IO
{
    public static partial class Preview
    {
        public static void CleanStringForIo(ref string text)
        {
            if (text == null)
            {
                return;
            }

            text = Path.GetInvalidFileNameChars().Aggregate(text, (current, c) => current.Replace(c.ToString(), string.Empty));
        }
    }
}
