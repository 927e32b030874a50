// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the Detail band of a report.
namespace DevExpress.XtraReports.UI
{
    public class DetailBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.Detail; }
        }
    }
}
