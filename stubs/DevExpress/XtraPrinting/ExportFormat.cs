// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the file formats a document can be written to.
namespace DevExpress.XtraPrinting
{
    public enum ExportFormat
    {
        Pdf,
        Htm,
        Mht,
        Rtf,
        Xls,
        Xlsx,
        Csv,
        Txt,
        Image,
        Xps
    }
}
