// Stand-in for the DevExpress enum DevExpress.Xpf.Editors.EditorStringId.
namespace DevExpress.Xpf.Editors {
	public enum EditorStringId {
		ColorEdit_RecentColorsCaption = 51,
		ColorEdit_ThemeColorsCaption = 52
	}

	public static class EditorLocalizer {
		public static string GetString(EditorStringId id) {
			return id.ToString();
		}
	}
}
