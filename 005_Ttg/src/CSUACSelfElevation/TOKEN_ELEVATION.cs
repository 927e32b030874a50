/*
 * Sequential interop struct holding a single int elevation value for a token.
 */
using System.Runtime.InteropServices;

namespace CSUACSelfElevation
{
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct TOKEN_ELEVATION
    {
        public int TokenIsElevated;
    }
}
