// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the ReportHeader band of a report.
namespace DevExpress.XtraReports.UI
{
    public class ReportHeaderBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.ReportHeader; }
        }
    }
}
