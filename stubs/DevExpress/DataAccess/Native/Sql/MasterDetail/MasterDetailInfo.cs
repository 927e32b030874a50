// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.MasterDetailInfo.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public class MasterDetailInfo {
		readonly List<RelationColumnInfo> keyColumns = new List<RelationColumnInfo>();
		public MasterDetailInfo(string masterQueryName, string detailQueryName, string masterColumn, string detailColumn) {
			MasterQueryName = masterQueryName;
			DetailQueryName = detailQueryName;
			Name = masterQueryName + detailQueryName;
			keyColumns.Add(new RelationColumnInfo(masterColumn, detailColumn, DevExpress.DataAccess.Sql.ConditionType.Equal));
		}
		public string Name { get; set; }
		public string MasterQueryName { get; private set; }
		public string DetailQueryName { get; private set; }
		public List<RelationColumnInfo> KeyColumns { get { return keyColumns; } }
	}
}
