// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.RelationColumnInfo.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Sql {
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
