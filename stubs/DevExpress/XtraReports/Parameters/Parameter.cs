// Stand-in for DevExpress.XtraReports.Parameters (DevExpress.XtraReports.v18.2): a named report parameter.
namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public object Value { get; set; }
    }
}
