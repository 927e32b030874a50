// Stand-in for DevExpress.Xpf.Bars.BarCheckItemLink (DevExpress.Xpf.Core.v18.2): a link to a bar item by name.
namespace DevExpress.Xpf.Bars
{
    public class BarCheckItemLink : BarItemLink
    {
    }
}
