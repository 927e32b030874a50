// Stand-in for DevExpress.XtraSpreadsheet.Commands (DevExpress.Spreadsheet.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId
    {
    }
}
