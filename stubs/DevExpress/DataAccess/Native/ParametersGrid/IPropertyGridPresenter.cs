// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.ParametersGrid.IPropertyGridPresenter.
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.ParametersGrid {
	public interface IPropertyGridPresenter {
	}
}
