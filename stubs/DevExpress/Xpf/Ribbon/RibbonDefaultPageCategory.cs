// Stand-in for DevExpress.Xpf.Ribbon.RibbonDefaultPageCategory (DevExpress.Xpf.Ribbon.v18.2): the pages that are always shown.
namespace DevExpress.Xpf.Ribbon
{
    public class RibbonDefaultPageCategory : RibbonPageCategoryBase
    {
    }
}
