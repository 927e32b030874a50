// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a brick drawn for a report control.
using System.Drawing;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraPrinting
{
    public class VisualBrick : Brick
    {
        public XRControl BrickOwner { get; set; }

        public string Text { get; set; }

        public Font Font { get; set; }

        public float BorderWidth { get; set; }

        public float Height
        {
            get { return Size.Height; }
            set { Size = new SizeF(Size.Width, value); }
        }
    }
}
