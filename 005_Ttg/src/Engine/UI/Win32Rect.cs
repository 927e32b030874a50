using System.Runtime.InteropServices;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// The RECT structure of the Windows API.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
