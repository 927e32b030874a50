// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a group of bricks, e.g. the content area of a page.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class CompositeBrick : Brick
    {
        public List<BrickBase> InnerBricks { get; } = new List<BrickBase>();

        public override IEnumerable<BrickBase> Bricks
        {
            get { return InnerBricks; }
        }
    }
}
