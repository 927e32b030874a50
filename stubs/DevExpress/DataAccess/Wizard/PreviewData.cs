// Stand-in for the DevExpress class DevExpress.DataAccess.Wizard.PreviewData.
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard {
	public class PreviewData {
		public PreviewData(object data, bool isRowLimitApplied) {
			Data = data;
			IsRowLimitApplied = isRowLimitApplied;
		}
		public object Data { get; private set; }
		public bool IsRowLimitApplied { get; private set; }
	}
}
