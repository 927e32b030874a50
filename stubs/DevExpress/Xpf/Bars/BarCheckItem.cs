// Stand-in for the DevExpress class DevExpress.Xpf.Bars.BarCheckItem.
namespace DevExpress.Xpf.Bars {
	public class BarCheckItem : BarItem {
		public bool? IsChecked { get; set; }
	}
}
