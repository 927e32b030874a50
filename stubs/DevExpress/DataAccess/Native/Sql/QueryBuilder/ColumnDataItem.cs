// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.ColumnDataItem.
namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class ColumnDataItem {
		public enum Kind {
			Column,
			AllColumns,
			Expression
		}
		public ColumnDataItem(string table, string column) : this(Kind.Column, table, column) {
		}
		public ColumnDataItem(Kind columnKind, string table, string column) {
			ColumnKind = columnKind;
			Table = table;
			Column = column;
		}
		public Kind ColumnKind { get; private set; }
		public string Table { get; private set; }
		public string Column { get; private set; }
	}
}
