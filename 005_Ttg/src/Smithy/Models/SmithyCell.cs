/*
 * Describes one table cell: its text, colours, border, alignment, padding, font, rotation and
 * width rule. SmithyService turns it into a report table cell and chooses the cell's width from
 * WidthType and WidthGroup.
 */
using Jalbebex.Ttg.Smithy.Core;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithyCell : SmithyEntity
    {
        public string Text { get; set; }
        public int? Width { get; set; }
        public SmithyWidthType WidthType { get; set; }
        public string WidthGroup { get; set; }
        public Color Foreground { get; set; }
        public Color Background { get; set; }
        public Color BorderColor { get; set; }
        public float? BorderWidth { get; set; }
        public BorderSide Borders { get; set; }
        public ContentAlignment ContentAlignment { get; set; }
        public PaddingInfo Padding { get; set; }
        public Font Font { get; set; }
        public bool IsRotated { get; set; }

        public SmithyCell()
        {
            Foreground = Color.Black;
            Background = Color.Transparent;
            BorderColor = Color.Black;
            ContentAlignment = ContentAlignment.MiddleCenter;
            Font = DefaultFont;
            // Auto makes SmithyService size the cell from the measured width of its text.
            WidthType = SmithyWidthType.Auto;
        }

        /// <summary>
        /// One Font instance is shared by every cell that keeps its default font.
        /// </summary>
        private static readonly Font DefaultFont = new Font("Calibri", 11);
    }
}
