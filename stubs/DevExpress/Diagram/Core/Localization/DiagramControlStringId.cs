// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Localization.DiagramControlStringId.
namespace DevExpress.Diagram.Core.Localization {
	public enum DiagramControlStringId {
		PrintWindowTitle,
		SRBindingEditor
	}

	public class DiagramControlLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DiagramControlStringId> {
		static DiagramControlLocalizer() {
			if(Active == null)
				Active = new DiagramControlLocalizer();
		}
		/// <summary>
		/// Gives the enum member's name, unlike DevExpress, whose default localizer gives readable
		/// text.
		/// </summary>
		public override string GetLocalizedString(DiagramControlStringId id) {
			return id.ToString();
		}
		public static string GetString(DiagramControlStringId id) {
			return Active.GetLocalizedString(id);
		}
	}
}
