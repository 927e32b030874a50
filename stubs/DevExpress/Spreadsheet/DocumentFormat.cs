// Stand-in for DevExpress.Spreadsheet (DevExpress.Spreadsheet.v18.2.Core): plain state, no rendering.
namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
    }
}
