// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.AvailableItemData.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class AvailableItemData {
		public class ColumnData {
			public ColumnData(string name, Type type) {
				Name = name;
				Type = type;
			}
			public string Name { get; private set; }
			public Type Type { get; private set; }
		}
		public AvailableItemData(string name, IEnumerable<ColumnData> columns) {
			Name = name;
			Columns = columns.ToArray();
		}
		public string Name { get; private set; }
		public ColumnData[] Columns { get; private set; }
	}
}
