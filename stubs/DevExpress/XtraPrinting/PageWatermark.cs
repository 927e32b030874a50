// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the watermark text of a document.
using System.Drawing;
using DevExpress.XtraPrinting.Drawing;

namespace DevExpress.XtraPrinting
{
    public class PageWatermark
    {
        public string Text { get; set; } = string.Empty;

        public DirectionMode TextDirection { get; set; }

        public Color ForeColor { get; set; } = Color.Red;

        public Font Font { get; set; }

        public int TextTransparency { get; set; }

        public bool ShowBehind { get; set; } = true;

        public string PageRange { get; set; } = string.Empty;

        public Image Image { get; set; }

        public void CopyFrom(PageWatermark watermark)
        {
            Text = watermark.Text;
            TextDirection = watermark.TextDirection;
            ForeColor = watermark.ForeColor;
            Font = watermark.Font;
            TextTransparency = watermark.TextTransparency;
            ShowBehind = watermark.ShowBehind;
            PageRange = watermark.PageRange;
            Image = watermark.Image;
        }
    }
}
