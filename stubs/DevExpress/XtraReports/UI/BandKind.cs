// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the kinds of report bands.
namespace DevExpress.XtraReports.UI
{
    public enum BandKind
    {
        TopMargin,
        ReportHeader,
        PageHeader,
        GroupHeader,
        Detail,
        GroupFooter,
        ReportFooter,
        PageFooter,
        BottomMargin
    }
}
