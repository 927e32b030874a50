// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the PageHeader band of a report.
namespace DevExpress.XtraReports.UI
{
    public class PageHeaderBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.PageHeader; }
        }

        public PrintOnPages PrintOn { get; set; }
    }
}
