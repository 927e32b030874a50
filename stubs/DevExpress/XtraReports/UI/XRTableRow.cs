// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a row of a table; its controls are its cells.
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.NativeBricks;

namespace DevExpress.XtraReports.UI
{
    public class XRTableRow : XRControl
    {
        private XRTableCellCollection cells;

        public XRTableCellCollection Cells
        {
            get { return cells ?? (cells = new XRTableCellCollection(Controls)); }
        }

        public XRTable Table
        {
            get { return Parent as XRTable; }
        }

        internal override VisualBrick CreateBrick()
        {
            var brick = (PanelBrick)FillBrick(new RowBrick());
            float x = 0;
            foreach (var cell in brick.InnerBricks)
            {
                cell.Location = new System.Drawing.PointF(x, 0);
                x += cell.Size.Width;
            }
            return brick;
        }
    }
}
