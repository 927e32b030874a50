/*
 * Tells which Windows version the process runs on by comparing the major and minor numbers of
 * Environment.OSVersion with fixed pairs, for example 6.1 for Windows 7. Each property asks
 * IsVersion for one exact pair, so at most one of them is true at a time.
 */
using System;

namespace Jalbebex.Gizmo.Framework
{
    public static class WindowsOs
    {
        public static bool IsWindowsXp
        {
            get { return IsVersion(5, 1); }
        }

        public static bool IsWindowsVista
        {
            get { return IsVersion(6, 0); }
        }

        public static bool IsWindows7
        {
            get { return IsVersion(6, 1); }
        }

        public static bool IsWindows8
        {
            get { return IsVersion(6, 2); }
        }

        public static bool IsWindows81
        {
            get { return IsVersion(6, 3); }
        }

        public static bool IsWindows10
        {
            get { return IsVersion(10, 0); }
        }

        private static bool IsVersion(int major, int minor)
        {
            // Only the Win32NT platform can match, and both numbers must be equal, so 6.1 does not
            // count as Vista.
            return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                   Environment.OSVersion.Version.Major == major &&
                   Environment.OSVersion.Version.Minor == minor;
        }
    }
}
