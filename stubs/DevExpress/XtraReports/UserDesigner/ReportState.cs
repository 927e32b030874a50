// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): whether the report in the designer has unsaved changes.
namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportState
    {
        None,
        Opened,
        Changed,
        Saved
    }
}
