// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.IQueryParameter.
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Sql {
	public interface IQueryParameter : IParameter {
		string QueryName { get; }
	}
}
