/*
 * Wraps one SID_AND_ATTRIBUTES as a label, laid out sequentially for interop.
 */
using System.Runtime.InteropServices;

namespace CSUACSelfElevation
{
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct TOKEN_MANDATORY_LABEL
    {
        public SID_AND_ATTRIBUTES Label;
    }
}
