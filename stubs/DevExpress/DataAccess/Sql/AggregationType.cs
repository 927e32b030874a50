// Stand-in for the DevExpress enum DevExpress.DataAccess.Sql.AggregationType.
namespace DevExpress.DataAccess.Sql {
	public enum AggregationType {
		None,
		Count,
		Max,
		Min,
		Avg,
		Sum,
		CountDistinct,
		AvgDistinct,
		SumDistinct
	}
}
