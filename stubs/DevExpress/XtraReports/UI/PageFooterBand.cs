// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the PageFooter band of a report.
namespace DevExpress.XtraReports.UI
{
    public class PageFooterBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.PageFooter; }
        }

        public PrintOnPages PrintOn { get; set; }
    }
}
