// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a brick that may hold inner bricks.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class Brick : BrickBase
    {
        public virtual IEnumerable<BrickBase> Bricks
        {
            get { return new BrickBase[0]; }
        }
    }
}
