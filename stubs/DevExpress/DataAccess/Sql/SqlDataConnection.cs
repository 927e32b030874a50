// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.SqlDataConnection.
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public class SqlDataConnection {
		public SqlDataConnection(string name, string connectionString) {
			Name = name;
			ConnectionString = connectionString;
		}
		public string Name { get; private set; }
		public string ConnectionString { get; private set; }
	}
}
