// Stand-in for the DevExpress class DevExpress.Xpf.Bars.BarSplitButtonItem.
namespace DevExpress.Xpf.Bars {
	public class BarSplitButtonItem : BarButtonItem {
	}
}
