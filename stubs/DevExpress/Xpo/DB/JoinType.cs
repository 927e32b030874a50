// Stand-in for the DevExpress enum DevExpress.Xpo.DB.JoinType.
using DevExpress.Mvvm;

namespace DevExpress.Xpo.DB {
	public enum JoinType {
		Inner,
		LeftOuter
	}
}
