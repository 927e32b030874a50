// Stand-in for DevExpress.XtraSpreadsheet.Services (DevExpress.Spreadsheet.v18.2.Core): makes spreadsheet commands.
using DevExpress.XtraSpreadsheet.Commands;

namespace DevExpress.XtraSpreadsheet.Services
{
    public interface ISpreadsheetCommandFactoryService
    {
        SpreadsheetCommand CreateCommand(SpreadsheetCommandId id);
    }
}
