// Stand-in for DevExpress.Xpf.Spreadsheet (DevExpress.Xpf.Spreadsheet.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl : System.Windows.Controls.Control
    {
    }
}
