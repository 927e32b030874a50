// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a text control.
namespace DevExpress.XtraReports.UI
{
    public class XRLabel : XRControl
    {
    }
}
