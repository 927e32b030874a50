// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the cells of a table row.
namespace DevExpress.XtraReports.UI
{
    public class XRTableCellCollection : XRControlList<XRTableCell>
    {
        public XRTableCellCollection(XRControlCollection controls) : base(controls)
        {
        }
    }
}
