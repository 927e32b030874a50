// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): where a band starts a new page.
namespace DevExpress.XtraReports.UI
{
    public enum PageBreak
    {
        None,
        BeforeBand,
        BeforeBandExceptFirstEntry,
        AfterBand,
        AfterBandExceptLastEntry
    }
}
