// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Localization.DiagramControlStringId.
namespace DevExpress.Diagram.Core.Localization {
	public enum DiagramControlStringId {
		PrintWindowTitle,
		SRBindingEditor
	}

	public class DiagramControlLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DiagramControlStringId> {
		static DiagramControlLocalizer active = new DiagramControlLocalizer();
		public static DevExpress.Utils.Localization.XtraLocalizer<DiagramControlStringId> Active {
			get { return active; }
			set { active = value as DiagramControlLocalizer ?? new DiagramControlLocalizer(); }
		}
		public static string GetString(DiagramControlStringId id) {
			return active.GetLocalizedString(id);
		}
	}
}
