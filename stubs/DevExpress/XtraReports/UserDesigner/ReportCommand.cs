// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): the commands of the report designer.
namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportCommand
    {
        NewReport,
        NewReportWizard,
        OpenFile,
        SaveFile,
        SaveFileAs,
        Zoom
    }
}
