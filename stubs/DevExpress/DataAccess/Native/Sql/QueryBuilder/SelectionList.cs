// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.SelectionList.
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class SelectionList : BindingList<SelectionItemData> {
		public SelectionItemData FindNode(int id) {
			return this.FirstOrDefault(x => x.Id == id);
		}
		public SelectionItemData FindNode(string table, string column) {
			var tableItem = this.FirstOrDefault(x => x.Parent == -1 && x.Name == table);
			if(tableItem == null || column == null)
				return tableItem;
			return this.FirstOrDefault(x => x.Parent == tableItem.Id && x.Name == column);
		}
	}
}
