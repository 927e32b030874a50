// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a calculated field of a report.
namespace DevExpress.XtraReports.UI
{
    public class CalculatedField
    {
        public string Name { get; set; } = string.Empty;

        public string Expression { get; set; } = string.Empty;
    }
}
