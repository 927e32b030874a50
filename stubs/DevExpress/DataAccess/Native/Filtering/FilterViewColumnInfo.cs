// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Filtering.FilterViewColumnInfo.
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Filtering {
	public class FilterViewColumnInfo {
		public FilterViewColumnInfo(string columnName, Type columnType) {
			ColumnName = columnName;
			ColumnType = columnType;
		}
		public string ColumnName { get; private set; }
		public Type ColumnType { get; private set; }
	}

	public class FilterViewTableInfo {
		public FilterViewTableInfo(string tableName, IEnumerable<FilterViewColumnInfo> columns) {
			TableName = tableName;
			Columns = columns;
		}
		public string TableName { get; private set; }
		public IEnumerable<FilterViewColumnInfo> Columns { get; private set; }
	}
}
