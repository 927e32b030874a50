// Stand-in for the DevExpress enum DevExpress.DataAccess.Native.Sql.MasterDetail.LegacyEditorMode.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public enum LegacyEditorMode {
		Default,
		Creating,
		ExplicitMasterDetail,
		MasterDetailFromParameterGroup,
		ReadOnly
	}

	public class LegacyEditorSettings {
		public static readonly LegacyEditorSettings Default = new LegacyEditorSettings(LegacyEditorMode.Default, null);
		public LegacyEditorSettings(LegacyEditorMode mode, string name) {
			Mode = mode;
			Name = name;
		}
		public LegacyEditorMode Mode { get; private set; }
		public string Name { get; private set; }
	}
}
