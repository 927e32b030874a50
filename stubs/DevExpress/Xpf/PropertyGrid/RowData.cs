// Stand-in for the DevExpress class DevExpress.Xpf.PropertyGrid.RowData.
namespace DevExpress.Xpf.PropertyGrid {
	public class RowData : System.Windows.DependencyObject {
		public object Value { get; set; }
		public string FullPath { get; set; }
	}
}
