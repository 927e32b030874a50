// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.Table.
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public class Table {
		public Table(string name, string alias) {
			Name = name;
			Alias = alias;
		}
		public string Name { get; private set; }
		public string Alias { get; set; }
		public string ActualName { get { return string.IsNullOrEmpty(Alias) ? Name : Alias; } }
	}
}
