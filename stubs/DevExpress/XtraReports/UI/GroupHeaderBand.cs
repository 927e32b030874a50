// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the GroupHeader band of a report.
namespace DevExpress.XtraReports.UI
{
    public class GroupHeaderBand : Band
    {
        public override BandKind BandKind
        {
            get { return BandKind.GroupHeader; }
        }

        public int Level { get; set; }

        public bool RepeatEveryPage { get; set; }
    }
}
