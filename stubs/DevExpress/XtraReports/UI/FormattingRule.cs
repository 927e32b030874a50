// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a named formatting rule of a report.
namespace DevExpress.XtraReports.UI
{
    public class FormattingRule
    {
        public string Name { get; set; } = string.Empty;

        public string Condition { get; set; } = string.Empty;
    }
}
