// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.ParametersGrid.IPropertyGridView.
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.ParametersGrid {
	public interface IPropertyGridView : DevExpress.DataAccess.Wizard.Services.IView<IPropertyGridPresenter> {
		IParameter Parameter { get; set; }
	}
}
