using System;
using System.IO;
using System.Linq;

namespace Jalbebex.Ttg.Engine.IO
{
    public static class FileSystem
    {
        /// <summary>
        ///   Specifies the maximum path length that is permitted on Windows XP 
        ///   and Windows Server 2003. </summary>
        public const int MaxPathLength = 260;

        // Does the specified path contain invalid characters?
        private static bool ContainsInvalidPathChars(string path)
        {
            var invalidPathChars = Path.GetInvalidPathChars();
            return string.IsNullOrWhiteSpace(path) || path.Any(c => invalidPathChars.Contains(c) || (':' == c));
        }

        // Does the specified path point to an invalid volume?
        private static bool IsVolumeOfPathInvalid(string path)
        {
            // Speical case for empty strings:
            if (string.IsNullOrWhiteSpace(path))
                return true;

            // Get the drive name
            var driveName = path.Substring(0, 2).ToUpperInvariant();

            // Check if the drive starts with "\\";
            if (driveName.StartsWith("\\\\"))
                return true;

            driveName = driveName.Replace('/', '\\');
            if (!driveName.EndsWith(@"\"))
                driveName += @"\";

            return !DriveInfo.GetDrives()
                .Where(d => string.Compare(d.RootDirectory.FullName, driveName, StringComparison.OrdinalIgnoreCase) == 0)
                .SelectMany(d => d.RootDirectory.GetDirectories())
                .Any();
        }
    }
}
