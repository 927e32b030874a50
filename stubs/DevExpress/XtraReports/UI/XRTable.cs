// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a table; its controls are its rows.
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class XRTable : XRControl
    {
        private XRTableRowCollection rows;

        public XRTableRowCollection Rows
        {
            get { return rows ?? (rows = new XRTableRowCollection(Controls)); }
        }

        /// <summary>
        /// Empty here, unlike DevExpress, where BeginInit and EndInit bracket batch changes to rows
        /// and cells.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void AdjustSize()
        {
            float height = 0;
            foreach (XRTableRow row in Rows)
                height += row.HeightF;
            HeightF = height;
        }

        internal override VisualBrick CreateBrick()
        {
            var brick = (PanelBrick)FillBrick(new TableBrick());
            float y = 0;
            foreach (var row in brick.InnerBricks)
            {
                row.Location = new System.Drawing.PointF(0, y);
                y += row.Size.Height;
            }
            return brick;
        }
    }
}
