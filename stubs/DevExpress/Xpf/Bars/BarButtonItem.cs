// Stand-in for DevExpress.Xpf.Bars.BarButtonItem (DevExpress.Xpf.Core.v18.2): a button of a bar or ribbon.
namespace DevExpress.Xpf.Bars
{
    public class BarButtonItem : BarItem
    {
    }
}
