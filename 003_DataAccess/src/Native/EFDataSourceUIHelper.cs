/*
 * Runs the Entity Framework data source wizard for an existing EFDataSource and, when the user
 * confirms, copies the resulting connection and stored procedures back into it. Configure seeds a
 * DataSourceModel from the source's connection and stored procedures. It wraps that model in a
 * DataSourceWizardViewModel whose first page is ChooseEFContextPage and shows it through the
 * dialog service. After OK, the source is updated and the connection is handed to a
 * ConnectionStorageService for possible saving.
 */
using System.Collections.Generic;
using DevExpress.DataAccess.EntityFramework;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Native;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Entity.ProjectModel;
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;

namespace DevExpress.Xpf.DataAccess.Native {
    public static class EFDataSourceUIHelper {
        public static void Configure(this EFDataSource dataSource,
            IParameterService parameterService,
            IDialogService dataSourceWizardDialogService, IEnumerable<EntryBase> servicesRegistry) {
            DevExpress.Utils.Guard.ArgumentNotNull(dataSource, "dataSource");
            ISolutionTypesProvider solutionTypesProvider = DataSourceWizardClientHelper.GetSolutionTypesProvider();
            EntityFrameworkModelHelper entityFrameworkModelHelper = new EntityFrameworkModelHelper(solutionTypesProvider);
            // A single DataSourceModel is initialized through its IEFDataSourceModel view and then
            // passed to the wizard as IDataSourceModel.
            DataSourceModel model = new DataSourceModel();
            IEFDataSourceModel efDataSourceModel = model;
            EFDataSourceModel.InitializeModel(efDataSourceModel, dataSource.Connection);
            efDataSourceModel.StoredProceduresInfo = dataSource.StoredProcedures.ToArray();
            efDataSourceModel.ModelHelper = entityFrameworkModelHelper;
            var viewModel = DataSourceWizardViewModel.Create(parameterService, model, typeof(ChooseEFContextPage<IDataSourceModel>), servicesRegistry);
            MessageResult result = dataSourceWizardDialogService.ShowDialog(MessageButton.OKCancel, DataAccessUILocalizer.GetString(DataAccessUIStringId.WizardTitleDatasource), viewModel);
            // If the user cancels or the wizard leaves no model, the method returns before
            // anything on the data source is changed.
            if(result != MessageResult.OK || viewModel.DataSourceModel == null)
                return;
            // The wizard's result is read back as IEFDataSourceModel. Its DataConnection supplies
            // the new connection parameters and both providers.
            IEFDataSourceModel resultModel = viewModel.DataSourceModel;
            EFDataConnection efDataConnection = resultModel.DataConnection;
            dataSource.ConnectionParameters = efDataConnection.ConnectionParameters;
            dataSource.Connection.ConnectionStringsProvider = efDataConnection.ConnectionStringsProvider;
            dataSource.Connection.SolutionTypesProvider = efDataConnection.SolutionTypesProvider;
            // Existing procedures are removed before the wizard's list is added, so a null list
            // leaves the data source with none.
            dataSource.StoredProcedures.Clear();
            if(resultModel.StoredProceduresInfo != null)
                dataSource.StoredProcedures.AddRange(resultModel.StoredProceduresInfo);
            // SaveConnectionIfShould decides from the result model whether the connection is
            // persisted.
            ConnectionStorageService connectionStorageService = new ConnectionStorageService();
            DataComponentCreator.SaveConnectionIfShould(resultModel, connectionStorageService);
        }
    }
}
