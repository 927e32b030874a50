// Stand-in for the DevExpress class DevExpress.Xpf.Docking.LayoutPanel.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Docking {
	public class LayoutPanel : ContentControl {
		public GridLength ItemWidth { get; set; }
	}
}
