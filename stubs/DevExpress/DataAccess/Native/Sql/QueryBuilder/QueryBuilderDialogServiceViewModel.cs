// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.QueryBuilderDialogServiceViewModel.
using System.ComponentModel;
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class QueryBuilderDialogServiceViewModel {
		public QueryBuilderDialogServiceViewModel(IQueryBuilderViewModel queryBuilderViewModel, DevExpress.DataAccess.Wizard.Services.IParameterService parameterService, DevExpress.DataAccess.Wizard.SqlWizardOptions options, DevExpress.Data.IDisplayNameProvider displayNameProvider) {
			QueryBuilderViewModel = queryBuilderViewModel;
			ParameterService = parameterService;
			Options = options;
			DisplayNameProvider = displayNameProvider;
		}
		public IQueryBuilderViewModel QueryBuilderViewModel { get; private set; }
		public DevExpress.DataAccess.Wizard.Services.IParameterService ParameterService { get; private set; }
		public DevExpress.DataAccess.Wizard.SqlWizardOptions Options { get; private set; }
		public DevExpress.Data.IDisplayNameProvider DisplayNameProvider { get; private set; }
		public bool UseDiagramView { get { return (Options & DevExpress.DataAccess.Wizard.SqlWizardOptions.QueryBuilderDiagramView) != 0; } }
		public bool UseLightMode { get { return (Options & DevExpress.DataAccess.Wizard.SqlWizardOptions.QueryBuilderLight) != 0; } }
	}
}
