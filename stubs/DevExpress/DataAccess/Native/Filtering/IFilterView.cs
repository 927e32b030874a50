// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Filtering.IFilterView.
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Filtering {
	public interface IFilterView : DevExpress.DataAccess.Wizard.Services.IView<IFilterPresenter> {
		string FilterString { get; set; }
		void SetColumnsInfo(IEnumerable<FilterViewTableInfo> info);
		void SetExistingParameters(IEnumerable<DevExpress.Data.IParameter> parameters);
	}
}
