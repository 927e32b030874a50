// Stand-in for DevExpress.Xpf.Ribbon.RibbonPageCategory (DevExpress.Xpf.Ribbon.v18.2): context pages (table, picture, header tools) shown on demand.
namespace DevExpress.Xpf.Ribbon
{
    public class RibbonPageCategory : RibbonPageCategoryBase
    {
    }
}
