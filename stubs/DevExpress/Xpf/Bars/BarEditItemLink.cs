// Stand-in for DevExpress.Xpf.Bars.BarEditItemLink (DevExpress.Xpf.Core.v18.2): a link to a bar item by name.
namespace DevExpress.Xpf.Bars
{
    public class BarEditItemLink : BarItemLink
    {
    }
}
