// Stand-in for the DevExpress class DevExpress.Xpf.Core.EditorStringIdConverter.
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core {
	public class EditorStringIdConverter : StringIdConverter<DevExpress.Xpf.Editors.EditorStringId> {
		protected override DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Editors.EditorStringId> Localizer {
			get { return DevExpress.Xpf.Editors.EditorLocalizer.Active; }
		}
	}
}
