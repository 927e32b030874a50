// Stand-in for the DevExpress interface DevExpress.DataAccess.UI.IParametersGridViewModel.
using System;
using DevExpress.Data;

namespace DevExpress.DataAccess.UI {
	public interface IParametersGridViewModel {
		DevExpress.DataAccess.Wizard.Services.IParameterService ParameterService { get; }
		string GetDisplayName(IParameterViewModel parameter);
		void OnCreateExternalParameter(Func<DevExpress.DataAccess.Native.ParametersGrid.IPropertyGridView> createView, IParameterViewModel record);
		void OnExpressionEdit(Func<string, DevExpress.Data.Controls.ExpressionEditor.IExpressionEditorView> createView, Func<DevExpress.Data.Controls.ExpressionEditor.ExpressionEditorContext> createContext, IParameterViewModel record);
	}
}
