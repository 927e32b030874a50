using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using CSUACSelfElevation;
using SafeTokenHandle = CSUACSelfElevation.SafeTokenHandle;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    public static class Windows
    {
        /// <summary>
        /// The query right is needed for GetTokenInformation and the duplicate right for
        /// DuplicateToken below.
        /// </summary>
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_QUERY = 0x0008;

        /// <summary>
        /// Under UAC, an administrator's unelevated process holds a limited token. Checking its
        /// linked elevated token makes this return true even before elevation, unlike IsRunAsAdmin.
        /// Any failing native call throws Win32Exception instead of returning false.
        /// </summary>
        public static bool IsUserInAdminGroup()
        {
            bool fInAdminGroup = false;
            SafeTokenHandle hToken = null;
            SafeTokenHandle hTokenToCheck = null;
            IntPtr pElevationType = IntPtr.Zero;
            IntPtr pLinkedToken = IntPtr.Zero;

            try
            {
                // Open the access token of the current process for query and duplicate.
                if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_QUERY | TOKEN_DUPLICATE, out hToken))
                    throw new Win32Exception();

                // Determine whether system is running Windows Vista or later (major version >= 6) 
                // because they support linked tokens, but previous versions (major version < 6) do not.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    // Running Windows Vista or later (major version >= 6). 
                    // Determine token type: limited, elevated, or default. 
                    int cbTokenElevationType = sizeof (int);

                    // Allocate a buffer for the elevation type information.
                    pElevationType = Marshal.AllocHGlobal(cbTokenElevationType);
                    if (pElevationType == IntPtr.Zero)
                        throw new Win32Exception();

                    // Retrieve token elevation type information.
                    if (!NativeMethods.GetTokenInformation(hToken, TOKEN_INFORMATION_CLASS.TokenElevationType, pElevationType,
                                                 cbTokenElevationType, out cbTokenElevationType))
                        throw new Win32Exception();

                    // Marshal the TOKEN_ELEVATION_TYPE enum from native to .NET.
                    var elevType = (TOKEN_ELEVATION_TYPE) Marshal.ReadInt32(pElevationType);

                    // If limited, get the linked elevated token for further check.
                    if (elevType == TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited)
                    {
                        // Allocate a buffer for the linked token.
                        int cbTokenLinkedToken = IntPtr.Size;
                        // The buffer holds a single handle, so its size is IntPtr.Size: 4 bytes in
                        // a 32-bit process and 8 in a 64-bit one.
                        pLinkedToken = Marshal.AllocHGlobal(cbTokenLinkedToken);
                        if (pLinkedToken == IntPtr.Zero)
                            throw new Win32Exception();

                        // Get the linked token.
                        if (!NativeMethods.GetTokenInformation(hToken, TOKEN_INFORMATION_CLASS.TokenLinkedToken, pLinkedToken,
                                                     cbTokenLinkedToken, out cbTokenLinkedToken))
                            throw new Win32Exception();

                        // Marshal the linked token value from native to .NET.
                        IntPtr hLinkedToken = Marshal.ReadIntPtr(pLinkedToken);
                        // Wrapping the linked handle lets the finally block close it, and a
                        // non-null value here also skips the DuplicateToken step.
                        hTokenToCheck = new SafeTokenHandle(hLinkedToken);
                    }
                }

                // CreateWellKnownSid function needs an impersonation token, 
                // not a primary token. Any limited token received from API call 
                // is an identification type impersonation token, so it can be used here. 
                // If we didn't get a limited token, we need to create one by ourself.
                if (hTokenToCheck == null)
                {
                    // Duplicate the token.
                    if (!NativeMethods.DuplicateToken(hToken, SECURITY_IMPERSONATION_LEVEL.SecurityIdentification, out hTokenToCheck))
                        throw new Win32Exception();
                }

                // Check if the token to be checked contains admin SID.
                fInAdminGroup = new WindowsPrincipal(new WindowsIdentity(hTokenToCheck.DangerousGetHandle())).IsInRole(WindowsBuiltInRole.Administrator);
            }
            finally
            {
                // Close handles to the access tokens.
                if (hToken != null)
                {
                    // This runs on success and on throw, so handles and buffers never outlive the
                    // call. Values have already been copied out of the buffers by this point.
                    hToken.Close();
                    hToken = null;
                }

                if (hTokenToCheck != null)
                {
                    hTokenToCheck.Close();
                    hTokenToCheck = null;
                }

                // Free allocated memory.
                if (pElevationType != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pElevationType);
                    pElevationType = IntPtr.Zero;
                }

                if (pLinkedToken != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pLinkedToken);
                    pLinkedToken = IntPtr.Zero;
                }
            }
            return fInAdminGroup;
        }

        /// <summary>
        /// This checks the current token as is, so an administrator in an unelevated UAC process
        /// gets false here.
        /// </summary>
        public static bool IsRunAsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(id);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
