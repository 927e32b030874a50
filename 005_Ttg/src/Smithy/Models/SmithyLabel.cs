/*
 * Describes a block of text with colours, alignment and font. SmithyService turns it into a
 * growing, word-wrapped report label that spans the full printable width; the default font
 * instance is shared.
 */
using System.Drawing;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithyLabel : SmithyEntity
    {
        public string Text { get; set; }
        public Color Foreground { get; set; }
        public Color Background { get; set; }
        public ContentAlignment ContentAlignment { get; set; }
        public Font Font { get; set; }

        public SmithyLabel()
        {
            Text = string.Empty;
            Foreground = Color.Black;
            Background = Color.Transparent;
            ContentAlignment = ContentAlignment.MiddleCenter;
            Font = DefaultFont;
        }

        private static readonly Font DefaultFont = new Font("Calibri", 11);
    }
}
