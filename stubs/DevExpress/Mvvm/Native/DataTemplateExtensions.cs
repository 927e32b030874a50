// Stand-in for the DevExpress class DevExpress.Mvvm.Native.DataTemplateExtensions.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm.Native {
	public static class DataTemplateExtensions {
		public static T LoadFromTemplate<T>(this DataTemplate template) where T : class {
			return template == null ? null : template.LoadContent() as T;
		}
	}
}
