// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.LayersHost.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram.Native {
	public class LayersHost : FrameworkElement {
		public ScrollViewer ScrollOwner { get; set; }
	}
}
