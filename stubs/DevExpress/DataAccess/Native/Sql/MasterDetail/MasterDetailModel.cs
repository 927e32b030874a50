// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.MasterDetailModel.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public class MasterDetailModel {
		public MasterDetailModel() {
			Queries = new List<MasterDetailQueryInfo>();
			Relations = new List<MasterDetailInfo>();
		}
		public List<MasterDetailQueryInfo> Queries { get; private set; }
		public List<MasterDetailInfo> Relations { get; private set; }
	}

	public class MasterDetailRunnerContext {
		public MasterDetailRunnerContext(Func<string, bool> editQuery) {
			EditQuery = editQuery;
		}
		public Func<string, bool> EditQuery { get; private set; }
	}
}
