// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the ReportFooter band of a report.
namespace DevExpress.XtraReports.UI
{
    public class ReportFooterBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.ReportFooter; }
        }

        public bool PrintAtBottom { get; set; }
    }
}
