// Stand-in for System.Drawing.Font (System.Drawing.Common): a font's family, size, style and unit; nothing is measured or drawn.
namespace System.Drawing
{
    public sealed class Font : IDisposable
    {
        public Font(string familyName, float emSize)
            : this(familyName, emSize, FontStyle.Regular, GraphicsUnit.Point)
        {
        }

        public Font(string familyName, float emSize, FontStyle style)
            : this(familyName, emSize, style, GraphicsUnit.Point)
        {
        }

        public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit)
        {
            // Any family name is kept as given; System.Drawing substitutes a default family when
            // the name is not installed.
            FontFamily = new FontFamily(familyName);
            Size = emSize;
            Style = style;
            Unit = unit;
        }

        public FontFamily FontFamily { get; }

        public string Name => FontFamily.Name;

        public float Size { get; }

        public FontStyle Style { get; }

        public GraphicsUnit Unit { get; }

        public bool Bold => (Style & FontStyle.Bold) != 0;

        public bool Italic => (Style & FontStyle.Italic) != 0;

        public bool Underline => (Style & FontStyle.Underline) != 0;

        public void Dispose()
        {
        }
    }
}
