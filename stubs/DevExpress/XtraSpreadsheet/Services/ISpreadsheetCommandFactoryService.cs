// Stand-in for DevExpress.XtraSpreadsheet.Services (DevExpress.Spreadsheet.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraSpreadsheet.Services
{
    public interface ISpreadsheetCommandFactoryService
    {
    }
}
