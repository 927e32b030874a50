// Stand-in for DevExpress.Spreadsheet (DevExpress.Spreadsheet.v18.2.Core): the file formats of a workbook.
namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Undefined,
        Xlsx,
        Xls,
        Csv
    }
}
