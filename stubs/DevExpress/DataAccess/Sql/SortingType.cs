// Stand-in for the DevExpress enum DevExpress.DataAccess.Sql.SortingType.
namespace DevExpress.DataAccess.Sql {
	public enum SortingType {
		Ascending,
		Descending
	}
}
