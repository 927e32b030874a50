// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the designer options of a report.
namespace DevExpress.XtraReports.UI
{
    public class DesignerOptions
    {
        public bool ShowExportWarnings { get; set; } = true;
    }
}
