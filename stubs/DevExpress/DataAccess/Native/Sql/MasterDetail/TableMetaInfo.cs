// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.MasterDetail.TableMetaInfo.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public class TableMetaInfo {
		public DevExpress.Utils.PointFloat Pos { get; set; }
		public SizeF Size { get; set; }
		public bool IsEmpty { get { return Size.IsEmpty; } }
	}

	public class MasterDetailQueryInfo {
		public MasterDetailQueryInfo(string name, IEnumerable<string> columns) {
			Name = name;
			Columns = columns.ToList();
		}
		public string Name { get; private set; }
		public List<string> Columns { get; private set; }
		public TableMetaInfo Meta { get; set; }
	}
}
