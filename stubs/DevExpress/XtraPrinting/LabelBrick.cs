// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the brick of a label or a table cell.
using DevExpress.Utils;

namespace DevExpress.XtraPrinting
{
    public class LabelBrick : VisualBrick
    {
        public VertAlignment VertAlignment { get; set; }

        public HorzAlignment HorzAlignment { get; set; }
    }
}
