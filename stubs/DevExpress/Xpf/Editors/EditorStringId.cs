// Stand-in for the DevExpress enum DevExpress.Xpf.Editors.EditorStringId.
namespace DevExpress.Xpf.Editors {
	public enum EditorStringId {
		ColorEdit_RecentColorsCaption = 51,
		ColorEdit_ThemeColorsCaption = 52
	}

	public class EditorLocalizer : DevExpress.Utils.Localization.XtraLocalizer<EditorStringId> {
		static EditorLocalizer() {
			if(Active == null)
				Active = new EditorLocalizer();
		}
		/// <summary>
		/// Gives the enum member's name, not DevExpress's display text.
		/// </summary>
		public override string GetLocalizedString(EditorStringId id) {
			return id.ToString();
		}
		public static string GetString(EditorStringId id) {
			return Active.GetLocalizedString(id);
		}
	}
}
