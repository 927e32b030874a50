// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the rows of a table.
namespace DevExpress.XtraReports.UI
{
    public class XRTableRowCollection : XRControlList<XRTableRow>
    {
        public XRTableRowCollection(XRControlCollection controls) : base(controls)
        {
        }
    }
}
