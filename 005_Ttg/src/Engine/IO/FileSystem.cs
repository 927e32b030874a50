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

        /// <summary>
        ///   Determines whether the specified path is a valid path: not empty, not too long,
        ///   without invalid characters and, where it names a drive, on an existing volume. </summary>
        public static bool IsValidPath(string path)
        {
            // Null, blank or over-long paths are rejected before the drive list is queried.
            if (string.IsNullOrWhiteSpace(path) || path.Length > MaxPathLength)
                return false;

            // A drive name ("C:") is the only place where a colon may appear.
            if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
            {
                // A path with a drive letter is valid only if a ready drive with that root exists.
                if (IsVolumeOfPathInvalid(path))
                    return false;

                // Drops the drive prefix so the colon check below does not reject it: "C:\temp"
                // becomes "\temp". A bare "C:" becomes empty and is rejected as blank.
                path = path.Substring(2);
            }

            return !ContainsInvalidPathChars(path);
        }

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

            // Normalises "c:" to "C:\" to match DriveInfo root names. Drives that are not ready
            // count as missing.
            driveName = driveName.Replace('/', '\\');
            if (!driveName.EndsWith(@"\"))
                driveName += @"\";

            return !DriveInfo.GetDrives()
                .Where(d => string.Compare(d.RootDirectory.FullName, driveName, StringComparison.OrdinalIgnoreCase) == 0)
                .Any(d => d.IsReady);
        }
    }
}
