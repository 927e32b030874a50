/*
 * Pairs a native SID pointer with unsigned attributes, laid out sequentially for interop.
 */
using System;
using System.Runtime.InteropServices;

namespace CSUACSelfElevation
{
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct SID_AND_ATTRIBUTES
    {
        public IntPtr Sid;
        public uint Attributes;
    }
}
