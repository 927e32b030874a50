// Stand-in for the DevExpress enum DevExpress.DataAccess.Native.Sql.MasterDetail.ErrorCode.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public enum ErrorCode {
		EmptyCondition,
		DuplicateRelation
	}

	public class Error {
		public Error(ErrorCode code, string queryName, string columnName) {
			Code = code;
			QueryName = queryName;
			ColumnName = columnName;
		}
		public ErrorCode Code { get; private set; }
		public string QueryName { get; private set; }
		public string ColumnName { get; private set; }
	}
}
