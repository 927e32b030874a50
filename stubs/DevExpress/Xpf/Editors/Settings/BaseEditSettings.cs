// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Settings.BaseEditSettings.
namespace DevExpress.Xpf.Editors.Settings {
	public abstract class BaseEditSettings : System.Windows.DependencyObject {
	}
}
