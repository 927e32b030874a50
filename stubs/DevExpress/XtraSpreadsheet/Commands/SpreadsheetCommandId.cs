// Stand-in for DevExpress.XtraSpreadsheet.Commands (DevExpress.Spreadsheet.v18.2.Core): the commands of a spreadsheet.
namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId
    {
        FilePrintPreview,
        PageSetupHeaderFooter
    }
}
