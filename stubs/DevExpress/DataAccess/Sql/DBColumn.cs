// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.DBColumn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public class DBColumn {
		public DBColumn(string name, Type type) {
			Name = name;
			Type = type;
		}
		public string Name { get; private set; }
		public Type Type { get; private set; }
	}

	public class DBForeignKey {
		public DBForeignKey(string column, string primaryKeyTable, string primaryKeyColumn) {
			Column = column;
			PrimaryKeyTable = primaryKeyTable;
			PrimaryKeyColumn = primaryKeyColumn;
		}
		public string Column { get; private set; }
		public string PrimaryKeyTable { get; private set; }
		public string PrimaryKeyColumn { get; private set; }
	}

	public class DBTable {
		public DBTable(string name) {
			Name = name;
			Columns = new List<DBColumn>();
			ForeignKeys = new List<DBForeignKey>();
		}
		public string Name { get; private set; }
		public List<DBColumn> Columns { get; private set; }
		public List<DBForeignKey> ForeignKeys { get; private set; }
	}

	public class DBSchema {
		public DBSchema(IEnumerable<DBTable> tables) {
			Tables = tables.ToArray();
		}
		public DBTable[] Tables { get; private set; }
	}
}
