// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a brick that holds the bricks of its controls.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class PanelBrick : VisualBrick
    {
        public List<BrickBase> InnerBricks { get; } = new List<BrickBase>();

        public override IEnumerable<BrickBase> Bricks
        {
            get { return InnerBricks; }
        }
    }
}
