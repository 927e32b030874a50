// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): on which pages a page header or footer is printed.
namespace DevExpress.XtraReports.UI
{
    public enum PrintOnPages
    {
        AllPages,
        NotWithReportHeader,
        NotWithReportFooter,
        NotWithReportHeaderAndReportFooter
    }
}
