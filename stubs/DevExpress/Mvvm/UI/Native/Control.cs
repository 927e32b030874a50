// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Native.Control.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Mvvm.UI.Native {
	public class Control<T> : Control where T : Control<T> {
		static Control() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
		}
	}
}
