// Stand-in for DevExpress.Xpf.Bars.BarListItem (DevExpress.Xpf.Core.v18.2): a list of choices in a bar or ribbon.
namespace DevExpress.Xpf.Bars
{
    public class BarListItem : BarItem
    {
    }
}
