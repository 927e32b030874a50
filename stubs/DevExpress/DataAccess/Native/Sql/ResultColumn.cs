// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ResultColumn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.DataAccess.Native.Sql {
	public class ResultColumn {
		public ResultColumn(string name, Type propertyType) {
			Name = name;
			PropertyType = propertyType;
		}
		public string Name { get; private set; }
		public Type PropertyType { get; private set; }
	}

	public class ResultTable : System.Collections.IEnumerable {
		readonly List<object[]> rows = new List<object[]>();
		public ResultTable(IEnumerable<ResultColumn> columns) {
			Columns = columns.ToList();
		}
		public List<ResultColumn> Columns { get; private set; }
		public void AddRow(params object[] values) {
			rows.Add(values);
		}
		public System.Collections.IEnumerator GetEnumerator() {
			return rows.GetEnumerator();
		}
	}
}
