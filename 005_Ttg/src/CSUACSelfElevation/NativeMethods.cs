/*
 * Declares three token functions of advapi32.dll for calling from managed code. Each returns a
 * Win32 BOOL marshalled as bool and sets the last error, so after a false result the caller can
 * read the cause with Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace CSUACSelfElevation
{
    internal static class NativeMethods
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool OpenProcessToken(IntPtr hProcess, uint desiredAccess, out SafeTokenHandle hToken);

        /// <summary>
        /// The caller supplies the buffer and its length; returnLength receives the number of bytes
        /// written or needed.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetTokenInformation(SafeTokenHandle hToken, TOKEN_INFORMATION_CLASS tokenInfoClass,
            IntPtr pTokenInfo, int tokenInfoLength, out int returnLength);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DuplicateToken(SafeTokenHandle existingTokenHandle,
            SECURITY_IMPERSONATION_LEVEL impersonationLevel, out SafeTokenHandle duplicateTokenHandle);
    }
}
