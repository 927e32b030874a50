/*
 * Identifies specific Windows releases by comparing the NT platform and the major and minor
 * numbers reported by Environment.OSVersion.
 */
using System;

namespace Jalbebex.Ttg.Data
{
    public static class WindowsOs
    {
        /// <summary>
        /// Each property requires the Win32NT platform and an exact major and minor pair, so later
        /// releases never match.
        /// </summary>
        public static bool IsWindowsXp
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                       Environment.OSVersion.Version.Major == 5 &&
                       Environment.OSVersion.Version.Minor == 1;
            }
        }

        public static bool IsWindowsServer2003
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                       Environment.OSVersion.Version.Major == 5 &&
                       Environment.OSVersion.Version.Minor == 2;
            }
        }

        public static bool IsWindowsVistaOrServer2008
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                       Environment.OSVersion.Version.Major == 6 &&
                       Environment.OSVersion.Version.Minor == 0;
            }
        }

        /// <summary>
        /// Unlike the others, this also requires a null or empty service pack string, so 6.1 with
        /// any service pack installed returns false.
        /// </summary>
        public static bool IsWindows7OrServer2008R2WithoutServicePack
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                       Environment.OSVersion.Version.Major == 6 &&
                       Environment.OSVersion.Version.Minor == 1 &&
                       string.IsNullOrEmpty(Environment.OSVersion.ServicePack);
            }
        }
    }
}
