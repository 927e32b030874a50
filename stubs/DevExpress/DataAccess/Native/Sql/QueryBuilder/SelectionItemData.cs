// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.SelectionItemData.
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class SelectionItemData : BindableBase {
		public enum FKState {
			None,
			ForeignKey,
			PrimaryKey
		}
		public int Id { get; set; }
		public int? Parent { get; set; }
		public string Name { get; set; }
		public string Alias { get; set; }
		public FKState ForeignKey { get; set; }
		public bool Selected { get; set; }
	}
}
