// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): options of an XPS export.
namespace DevExpress.XtraPrinting
{
    public class XpsExportOptions
    {
    }
}
