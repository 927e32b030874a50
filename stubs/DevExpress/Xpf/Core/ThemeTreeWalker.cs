// Stand-in for the DevExpress class DevExpress.Xpf.Core.ThemeTreeWalker.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Core {
	public class ThemeTreeWalker {
		public ThemeTreeWalker(string themeName) {
			ThemeName = themeName;
		}
		public string ThemeName { get; private set; }
	}

	public static class ThemeManager {
		public static readonly DependencyProperty TreeWalkerProperty = DependencyProperty.RegisterAttached("TreeWalker", typeof(ThemeTreeWalker), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, (d, e) => d.SetValue(TreeWalkerProperty, new ThemeTreeWalker((string)e.NewValue))));
		public static void SetThemeName(DependencyObject d, string value) {
			d.SetValue(ThemeNameProperty, value);
		}
		public static void SetTheme(DependencyObject d, Theme theme) {
			SetThemeName(d, theme == null ? null : theme.Name);
		}
		public static string GetThemeName(DependencyObject d) {
			return (string)d.GetValue(ThemeNameProperty);
		}
	}
}
