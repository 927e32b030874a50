// Stand-in for DevExpress.Xpf.Bars.BarItemLinkCollection (DevExpress.Xpf.Core.v18.2): the links a bar, group or sub menu shows.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Bars
{
    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
    }
}
