// Stand-in for DevExpress.Xpf.Ribbon.BarButtonGroupLink (DevExpress.Xpf.Ribbon.v18.2): a link to a button group by name.
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    public class BarButtonGroupLink : BarItemLink
    {
    }
}
