// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a cell of a table row.
namespace DevExpress.XtraReports.UI
{
    public class XRTableCell : XRLabel
    {
        public XRTableRow Row
        {
            get { return Parent as XRTableRow; }
        }
    }
}
