using System.Linq;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    public static partial class Release
    {
        // The characters Windows does not allow in a file name.
        private static readonly char[] InvalidFileNameChars = "\"<>|:*?\\/".ToCharArray();

        /// <summary>
        /// Determines whether the specified text is a valid file name (without a folder).
        /// </summary>
        private static bool IsValidFileName(string fileName)
        {
            // Empty or whitespace-only names and names over 255 characters are rejected before any
            // character is inspected.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.Length > 255)
            {
                return false;
            }

            // Control characters below 32 are refused along with the reserved ones, so a tab or
            // newline anywhere fails the name.
            return !fileName.Any(c => c < 32 || InvalidFileNameChars.Contains(c));
        }
    }
}
