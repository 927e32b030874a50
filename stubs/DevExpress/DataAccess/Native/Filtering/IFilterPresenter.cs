// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Filtering.IFilterPresenter.
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Filtering {
	public interface IFilterPresenter {
	}
}
