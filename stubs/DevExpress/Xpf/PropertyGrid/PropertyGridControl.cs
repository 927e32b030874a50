// Stand-in for the DevExpress class DevExpress.Xpf.PropertyGrid.PropertyGridControl.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.PropertyGrid {
	public class PropertyGridControl : Control {
		public GridLength ValueColumnWidth { get; set; }
		public object SelectedObject { get; set; }
	}
}
