// Stand-in for the DevExpress class DevExpress.Xpf.Bars.BarButtonItem.
namespace DevExpress.Xpf.Bars {
	public class BarButtonItem : BarItem {
	}
}
