// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.QueryParametersView.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	partial class QueryParametersView {
		void ShowParametersEditor(IDialogService dialog) {
			var viewModel = new QueryParametersViewModel(parameters, parameterService, null, useLegacyExpressionEditor);
			var commands = new OkCancelCommandManager().GenerateCommands(e => RaiseOk(), e => RaiseCancel());
			dialog.ShowDialog(commands, DataAccessUILocalizer.GetString(DataAccessUIStringId.WizardPageConfigureParameters), viewModel);
		}
	}
}
