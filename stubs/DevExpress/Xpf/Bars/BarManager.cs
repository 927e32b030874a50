// Stand-in for DevExpress.Xpf.Bars.BarManager (DevExpress.Xpf.Core.v18.2): holds the bar items of a view around its content; links find items by name.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public class BarManager : ContentControl
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        public BarItem GetItem(string name)
        {
            return Items.FirstOrDefault(i => i.Name == name);
        }
    }
}
