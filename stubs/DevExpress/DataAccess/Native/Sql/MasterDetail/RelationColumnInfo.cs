// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.RelationColumnInfo.
using System.Drawing;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public class RelationColumnInfo {
		public RelationColumnInfo(string parentKeyColumn, string nestedKeyColumn, DevExpress.DataAccess.Sql.ConditionType conditionOperator) {
			ParentKeyColumn = parentKeyColumn;
			NestedKeyColumn = nestedKeyColumn;
			ConditionOperator = conditionOperator;
		}
		public string ParentKeyColumn { get; private set; }
		public string NestedKeyColumn { get; private set; }
		public DevExpress.DataAccess.Sql.ConditionType ConditionOperator { get; private set; }
	}
}
