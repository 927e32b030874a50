// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): one built page of a document and its bricks.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.XtraPrinting
{
    public class Page
    {
        public Page(SizeF size, MarginsF margins)
        {
            Size = size;
            MarginsF = margins;
        }

        public List<BrickBase> InnerBricks { get; } = new List<BrickBase>();

        public PointF Location { get; set; }

        public SizeF Size { get; set; }

        public MarginsF MarginsF { get; set; }

        public RectangleF Rect
        {
            get { return new RectangleF(Location, Size); }
        }

        public IEnumerable<BrickBase> GetBricks()
        {
            return InnerBricks.ToArray();
        }
    }
}
