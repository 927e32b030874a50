// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the GroupFooter band of a report.
namespace DevExpress.XtraReports.UI
{
    public class GroupFooterBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.GroupFooter; }
        }

        public bool RepeatEveryPage { get; set; }

        public bool PrintAtBottom { get; set; }
    }
}
