// Stand-in for the DevExpress class DevExpress.Xpf.Core.ThemedWindow.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Core {
	public class ThemedWindow : Window {
	}
}
