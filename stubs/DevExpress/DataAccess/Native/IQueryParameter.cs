// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.IQueryParameter.
using DevExpress.Data;

namespace DevExpress.DataAccess.Native {
	public interface IQueryParameter : IParameter {
		string QueryName { get; }
	}
}
