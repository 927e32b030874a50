// Stand-in for the DevExpress interface DevExpress.DataAccess.Sql.ICustomQueryValidator.
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public interface ICustomQueryValidator {
		bool Validate(string sql, ref string message);
	}
}
