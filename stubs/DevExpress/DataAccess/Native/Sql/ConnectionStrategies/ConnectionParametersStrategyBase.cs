// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.ConnectionParametersStrategyBase.
using System.Collections.Generic;

namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public abstract class ConnectionParametersStrategyBase : IConnectionParametersStrategy {
		readonly Dictionary<ConnectionParameterEdits, string> defaultTexts = new Dictionary<ConnectionParameterEdits, string>();
		readonly Dictionary<ConnectionParameterEdits, int> defaultIndexes = new Dictionary<ConnectionParameterEdits, int>();
		protected void SetDefault(ConnectionParameterEdits edit, string text) {
			defaultTexts[edit] = text;
		}
		protected void SetDefault(ConnectionParameterEdits edit, int index) {
			defaultIndexes[edit] = index;
		}
		public int GetDefaultIndex(ConnectionParameterEdits edit) {
			int result;
			return defaultIndexes.TryGetValue(edit, out result) ? result : 0;
		}
		public string GetDefaultText(ConnectionParameterEdits edit) {
			string result;
			return defaultTexts.TryGetValue(edit, out result) ? result : string.Empty;
		}
	}
}
