// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a horizontal band of a report holding controls.
namespace DevExpress.XtraReports.UI
{
    public abstract class Band : XRControl
    {
        public abstract BandKind BandKind { get; }

        public PageBreak PageBreak { get; set; }
    }
}
