/*
 * Hosts a WPF data source wizard whose bindable properties supply the parameter service, the
 * extensions object that receives the new data source, and the model to start from or receive the
 * result. While the wizard's dependencies are registered, the control builds a UI client from
 * settings and a parameter service, picks the working model, and lets an optional customization
 * service change the start page and model. When the wizard completes, the result model is written
 * back to DataSourceModel, its connection is saved if a storage service exists, and a data
 * component is created and passed to the extensions.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.WizardFramework;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils.IoC;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;
using DevExpress.Xpf.DataAccess.DataSourceWizard.View;
using DevExpress.Xpf.DataAccess.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups;
using IDataSourceWizardCustomizationService = DevExpress.DataAccess.Wizard.Services.IDataSourceWizardCustomizationService;


namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
    public class DataSourceWizardControl : DataSourceWizardControlBase {
        public static readonly DependencyProperty DataSourceWizardExtensionsProperty;
        public static readonly DependencyProperty ParameterServiceProperty;
        public static readonly DependencyProperty DataSourceModelProperty;

        public IParameterService ParameterService {
            get { return (IParameterService)GetValue(ParameterServiceProperty); }
            set { SetValue(ParameterServiceProperty, value); }
        }
        public IDataSourceWizardExtensions DataSourceWizardExtensions {
            get { return (IDataSourceWizardExtensions)GetValue(DataSourceWizardExtensionsProperty); }
            set { SetValue(DataSourceWizardExtensionsProperty, value); }
        }
        public IDataSourceModel DataSourceModel {
            get { return (IDataSourceModel)GetValue(DataSourceModelProperty); }
            set { SetValue(DataSourceModelProperty, value); }
        }

        /// <summary>
        /// Registers the three properties with null defaults and changes the inherited StartPage
        /// default to the page for choosing a data source type.
        /// </summary>
        static DataSourceWizardControl() {
            DependencyPropertyRegistrator<DataSourceWizardControl>.New()
                .Register(d => d.DataSourceWizardExtensions, out DataSourceWizardExtensionsProperty, (IDataSourceWizardExtensions)null)
                .Register(d => d.ParameterService, out ParameterServiceProperty, (IParameterService)null)
                .Register(d => d.DataSourceModel, out DataSourceModelProperty, (IDataSourceModel)null)
                .OverrideMetadata(StartPageProperty, typeof(ChooseDataSourceTypePage<IDataSourceModel>));
        }

        /// <summary>
        /// Working model read by DataSourceModelBase; it stays null until RegisterDependencies
        /// assigns it.
        /// </summary>
        IDataSourceModel dataSourceModel;

        public DataSourceWizardControl() {
            DefaultStyleKey = typeof(DataSourceWizardControl);
        }

        protected override IDataSourceModel CreateDefaultWizardModel() {
            return new DataSourceModel();
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void OnWizardCompleted(Wizard<IDataSourceModel> wizard) {
            OnWizardCompleted(wizard.GetResultModel());
        }

        protected override void RegisterDependencies(ViewModelSourceIntegrityContainer container) {
            base.RegisterDependencies(container);

            // The client registers into the same container before the customization service
            // receives it, so that service sees the base and client registrations.
            var client = CreateDefaultClient();
            client.RegisterDependencies(container);
            var customizationService = ServicesRegistry.GetDataSourceWizardCustomizationService();
            // A bound DataSourceModel takes precedence; only without one is a fresh
            // DataSourceModel created.
            dataSourceModel = DataSourceModel ?? CreateDefaultWizardModel();
            if(customizationService != null) {
                var customizationModel = new DataSourceWizardCustomizationModel(dataSourceModel, StartPage);
                customizationService.CustomizeDataSourceWizard(customizationModel, container);
                // StartPage always takes the customization model's value, while the working model
                // is replaced only when the customization model supplies a non-null one.
                StartPage = customizationModel.StartPage;
                customizationModel.Model.Do(x => dataSourceModel = x);
            }                       
        }
        protected override IDataSourceModel DataSourceModelBase {
            get { return dataSourceModel; }
        }

        protected virtual DataSourceWizardUIClient<IDataSourceModel> CreateDefaultClient() {
            // The inline settings apply only when DataSourceWizardSettings is null; otherwise the
            // supplied settings are used unchanged.
            var settings = DataSourceWizardSettings ?? new DataSourceWizardSettings {
                SqlWizardSettings = {
                    EnableCustomSql = false,
                    MultiQueryWizard = true,
                    LegacyMasterDetailEditor = true,
                    QueryBuilderDiagramView = false,
                    QueryBuilderLight = false
                },
            };
            // Falls back to a new FakeParameterService when no ParameterService is bound.
            var parameterService = ParameterService ?? new FakeParameterService();
            return DataSourceWizardClientHelper.CreateClient<IDataSourceModel>(settings, parameterService);
        }

        protected virtual void OnWizardCompleted(IDataSourceModel dataSourceModel) {
            // Writing the result back means a later RegisterDependencies starts from this model.
            DataSourceModel = dataSourceModel;
            object result = null;
            string msg;

            // Runs only when a connection storage service is registered; the cast expects the
            // model to implement IDataComponentModelWithConnection.
            ServicesRegistry.With(x => x.GetInstance<IConnectionStorageService>()).Do(x =>
                DataComponentCreator.SaveConnectionIfShould((IDataComponentModelWithConnection)dataSourceModel, x));
            IDataSourceWizardCustomizationService customizationService = ServicesRegistry.With(x => x.GetDataSourceWizardCustomizationService());
            // The customization service gets the first chance to build the data source; if it is
            // absent or returns false, a registered DataComponentCreator, or a new one, builds it
            // instead.
            if(customizationService == null || !customizationService.TryCreateDataSource(dataSourceModel, out result, out msg)) {
                DataComponentCreator dataComponentCreator = ServicesRegistry.GetInstance<DataComponentCreator>() ?? new DataComponentCreator();
                result = dataComponentCreator.CreateDataComponent(dataSourceModel);
            }
            // Without bound extensions the created component is not passed anywhere.
            if(DataSourceWizardExtensions != null)
                DataSourceWizardExtensions.AddNewDataSource(result);
        }


        /// <summary>
        /// Supplies the ProxyWizardUIPageFactory that the wizard uses to create its UI pages.
        /// </summary>
        protected override WizardUIPageFactory<IDataSourceModel> CreateWizardPageFactory() {
            return new ProxyWizardUIPageFactory<IDataSourceModel>();
        }
    }
}
