// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a placed element of a built page: position and size.
using System.Drawing;

namespace DevExpress.XtraPrinting
{
    public abstract class BrickBase
    {
        public PointF Location { get; set; }

        public SizeF Size { get; set; }

        public RectangleF Rect
        {
            get { return new RectangleF(Location, Size); }
            set
            {
                Location = value.Location;
                Size = value.Size;
            }
        }
    }
}
