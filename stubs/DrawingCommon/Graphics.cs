// Stand-in for System.Drawing.Graphics (System.Drawing.Common): measures text at 96 dpi from the font's size
// (an average character is 0.55 em wide, a line 1.2 em high); nothing is drawn.
namespace System.Drawing
{
    public sealed class Graphics : IDisposable
    {
        public static Graphics FromHwnd(IntPtr hwnd)
        {
            return new Graphics();
        }

        public SizeF MeasureString(string text, Font font)
        {
            var em = font.Size * 96f / 72f;
            var lines = (text ?? string.Empty).Split('\n');
            var longest = 0;
            foreach (var line in lines)
                longest = Math.Max(longest, line.Length);
            return new SizeF(longest * em * 0.55f, lines.Length * em * 1.2f);
        }

        public void Dispose()
        {
        }
    }
}
