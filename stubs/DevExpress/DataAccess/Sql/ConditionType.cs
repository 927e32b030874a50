// Stand-in for the DevExpress enum DevExpress.DataAccess.Sql.ConditionType.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Sql {
	public enum ConditionType {
		Equal,
		NotEqual,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual
	}
}
