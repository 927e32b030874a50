// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): how content is split across pages.
namespace DevExpress.XtraPrinting
{
    public enum VerticalContentSplitting
    {
        Exact,
        Smart
    }
}
