// Stand-in for the DevExpress enum DevExpress.Data.Filtering.BinaryOperatorType.
using DevExpress.Mvvm;

namespace DevExpress.Data.Filtering {
	/// <summary>
	/// This stub has only the comparison members; DevExpress also defines arithmetic and bitwise
	/// ones, such as Plus and BitwiseAnd.
	/// </summary>
	public enum BinaryOperatorType {
		Equal,
		NotEqual,
		Greater,
		Less,
		LessOrEqual,
		GreaterOrEqual
	}
}
