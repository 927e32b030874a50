// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a container of controls.
namespace DevExpress.XtraReports.UI
{
    public class XRPanel : XRControl
    {
    }
}
