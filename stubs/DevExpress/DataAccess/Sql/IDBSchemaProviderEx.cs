// Stand-in for the DevExpress interface DevExpress.DataAccess.Sql.IDBSchemaProviderEx.
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public interface IDBSchemaProviderEx {
		DBSchema GetSchema(SqlDataConnection connection);
	}
}
