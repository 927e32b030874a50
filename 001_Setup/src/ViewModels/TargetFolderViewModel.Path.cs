using System;
using System.IO;
using System.Linq;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed partial class TargetFolderViewModel
    {
        /// <summary>
        ///   Specifies the maximum path length that is permitted on Windows XP 
        ///   and Windows Server 2003. </summary>
        private const int MaxPathLength = 260;

        // Is the specified path a complete path without invalid characters on a drive that is ready?
        private static bool IsValidPath(string path)
        {
            // Requires a fully qualified path shorter than 260 characters. "C:\App" passes, while
            // "C:App" and "App" fail.
            if (string.IsNullOrWhiteSpace(path) || path.Length >= MaxPathLength || !Path.IsPathFullyQualified(path))
                return false;

            var root = Path.GetPathRoot(path);
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            var names = path.Substring(root.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            // Each segment must contain no invalid characters and no whitespace-only name.
            if (names.Any(n => n.IndexOfAny(invalidFileNameChars) >= 0 || n.Trim().Length == 0))
                return false;

            // The root must be a ready drive. A UNC root such as "\\server\share" matches no drive
            // and is rejected. "C:/" is compared as "C:\".
            return DriveInfo.GetDrives().Any(d => d.IsReady && string.Equals(d.RootDirectory.FullName, root.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase));
        }
    }
}
