// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.QueryGridItemData.
namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class QueryGridItemData : DevExpress.Mvvm.BindableBase {
		public ColumnDataItem ColumnData { get; set; }
		public string Table { get; set; }
		public string Alias { get; set; }
		public DevExpress.DataAccess.Sql.SortingType? SortingType { get; set; }
		public int? SortOrder { get; set; }
		public bool GroupBy { get; set; }
		public DevExpress.DataAccess.Sql.AggregationType Aggregate { get; set; }
	}
}
