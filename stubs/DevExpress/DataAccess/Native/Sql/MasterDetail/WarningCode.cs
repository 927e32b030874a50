// Stand-in for the DevExpress enum DevExpress.DataAccess.Native.Sql.MasterDetail.WarningCode.
using System;
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public enum WarningCode {
		NoWarning,
		NeedToCreate,
		FilterColumnWithDifferentDataTypes
	}

	public class Warning {
		public Warning(WarningCode code) {
			Code = code;
		}
		public WarningCode Code { get; private set; }
		public string MasterQueryName { get; set; }
		public string MasterColumnName { get; set; }
		public Type MasterColumnType { get; set; }
		public string DetailQueryName { get; set; }
		public string DetailColumnName { get; set; }
		public Type DetailColumnType { get; set; }
	}
}
