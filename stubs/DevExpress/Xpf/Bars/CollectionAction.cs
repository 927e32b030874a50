// Stand-in for the DevExpress class DevExpress.Xpf.Bars.CollectionAction.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public static class CollectionAction {
		public static readonly DependencyProperty ContainerNameProperty = DependencyProperty.RegisterAttached("ContainerName", typeof(string), typeof(CollectionAction), new PropertyMetadata(null));
		public static void SetContainerName(DependencyObject d, string value) {
			d.SetValue(ContainerNameProperty, value);
		}
		public static string GetContainerName(DependencyObject d) {
			return (string)d.GetValue(ContainerNameProperty);
		}
	}
}
