// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.ConditionStringInfo.
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class ConditionStringInfo {
		public class ColumnInfo {
			public ColumnInfo(string table, string column) {
				Table = table;
				Column = column;
			}
			public string Table { get; private set; }
			public string Column { get; private set; }
			public override string ToString() {
				return string.Format("{0}.{1}", Table, Column);
			}
		}
		public ConditionStringInfo(IEnumerable<ColumnInfo> columns, string joinType, DevExpress.DataAccess.Localization.DataAccessStringId format) {
			Columns = columns;
			JoinType = joinType;
			Format = format;
		}
		public IEnumerable<ColumnInfo> Columns { get; private set; }
		public string JoinType { get; private set; }
		public DevExpress.DataAccess.Localization.DataAccessStringId Format { get; private set; }
	}
}
