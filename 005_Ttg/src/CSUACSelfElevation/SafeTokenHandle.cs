/*
 * Wraps a native handle so that releasing it calls kernel32 CloseHandle. Zero and minus one count
 * as invalid handles, and both constructors pass true so the wrapper owns the handle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;


namespace CSUACSelfElevation
{

	/// <summary>
	/// raw copy found on https://msdn.microsoft.com/en-us/library/windows/desktop/aa379295(v=vs.85).aspx
	/// </summary>
	class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
	{

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CloseHandle(IntPtr handle);

		internal SafeTokenHandle(IntPtr handle) : base(true)
		{
			this.SetHandle(handle);
		}

		/// <summary>
		/// Parameterless form lets P/Invoke marshalling create the wrapper and set the returned
		/// handle itself.
		/// </summary>
		private SafeTokenHandle() : base(true)
		{
		}

		protected override bool ReleaseHandle()
		{
			return CloseHandle(this.handle);
		}
	}

}
