// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Settings.ImageEditSettings.
namespace DevExpress.Xpf.Editors.Settings {
	public class ImageEditSettings : BaseEditSettings {
		public bool ShowMenu { get; set; } = true;
		public System.Windows.Media.Stretch Stretch { get; set; }
	}
}
