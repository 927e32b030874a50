/*
 * Supplies the WPF side of the data source wizard: the UI client, the page view models it
 * registers, and a parameter service with no parameters. DataSourceWizardUIClient offers a chain
 * of constructor overloads that fill in fixed defaults before reaching the shared base client. Its
 * registration override then maps each page view interface to a page class, many of them defined
 * here. The pages are DevExpress POCO view models, so their virtual properties call the matching
 * On...Changed methods, which raise the Changed events declared on the page interfaces. The JSON
 * pages hold file, text or URI input and a schema narrowed to a chosen root; the XPO pages hold
 * entity types and a data layer choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Data;
using DevExpress.Data.Entity;
using DevExpress.Data.Utils;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Entity.ProjectModel;
using DevExpress.Utils;
using DevExpress.Utils.IoC;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.DataAccess.Native.Editors;
namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
    /// <summary>
    /// Every member throws NotSupportedException, so any code that reads or writes the name, or
    /// asks for the error message, through this page fails at that call. It still fills the view
    /// mapping registered for IChooseDataSourceNamePageView.
    /// </summary>
    public class ChooseDataSourceNamePage : IChooseDataSourceNamePageView {
        public string DataSourceName {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public void ShowErrorMessage() { throw new NotSupportedException(); }
    }
    public class DataSourceWizardUIClient<TModel> : DataSourceWizardClient<TModel> where TModel : class, IDataSourceModel {
        /// <summary>
        /// Starts the chain that passes through each next-longer overload to the one taking
        /// databaseCredentialsSavingBehavior; both schema providers are passed as null.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage, 
            IParameterService parameterService, 
            ISolutionTypesProvider solutionTypesProvider,
            IConnectionStringsProvider connectionStringsProvider)
            : this(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, null, null) {
        }
        /// <summary>
        /// Adds the schema providers; the name-creation service is passed as null and the mode is
        /// fixed to OperationMode.Both.
        /// </summary>
        public DataSourceWizardUIClient(
            IConnectionStorageService connectionStorage, 
            IParameterService parameterService, 
            ISolutionTypesProvider solutionTypesProvider,
            IConnectionStringsProvider connectionStringsProvider, 
            IDBSchemaProvider dbSchemaProvider,            
            IDBSchemaProviderEx dbSchemaProviderEx)
            : this(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, null, OperationMode.Both) {
        }
        /// <summary>
        /// Adds the name-creation service and the mode, and passes a fixed SqlWizardOptions value
        /// and a null display-name provider onward.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage, 
            IParameterService parameterService, 
            ISolutionTypesProvider solutionTypesProvider,
            IConnectionStringsProvider connectionStringsProvider, 
            IDBSchemaProvider dbSchemaProvider, 
            IDBSchemaProviderEx dbSchemaProviderEx, 
            IDataSourceNameCreationService dataSourceNameCreationService, 
            OperationMode operationMode)
            : this(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, dataSourceNameCreationService, operationMode, (SqlWizardOptions)4, null) {
        }
       /// <summary>
       /// Each construction through this overload creates its own ExcelSchemaProvider and allows
       /// DataSourceTypes.All.
       /// </summary>
       public DataSourceWizardUIClient(IConnectionStorageService connectionStorage,
                                       IParameterService parameterService,
                                       ISolutionTypesProvider solutionTypesProvider,
                                       IConnectionStringsProvider connectionStringsProvider,
                                       IDBSchemaProvider dbSchemaProvider,
                                       IDBSchemaProviderEx dbSchemaProviderEx,
                                       IDataSourceNameCreationService dataSourceNameCreationService,
                                       OperationMode operationMode,
                                       SqlWizardOptions sqlWizardOptions, IDisplayNameProvider displayNameProvider)
            : this(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, dataSourceNameCreationService, operationMode, sqlWizardOptions, displayNameProvider, new ExcelSchemaProvider(), DataSourceTypes.All) {
        }
        /// <summary>
        /// Passes a fixed credentials-saving behavior, a null provider list, a new
        /// CustomQueryValidator and a null data-directory patching service to the full overload.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage,
                                        IParameterService parameterService,
                                        ISolutionTypesProvider solutionTypesProvider,
                                        IConnectionStringsProvider connectionStringsProvider,
                                        IDBSchemaProvider dbSchemaProvider,
                                        IDBSchemaProviderEx dbSchemaProviderEx,
                                        IDataSourceNameCreationService dataSourceNameCreationService,
                                        OperationMode operationMode,
                                        SqlWizardOptions sqlWizardOptions,
                                        IDisplayNameProvider displayNameProvider,
                                        IExcelSchemaProvider excelSchemaProvider,
                                        DataSourceTypes dataSourceTypes)
            : this(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, dataSourceNameCreationService, operationMode, sqlWizardOptions,
                (SensitiveInfoSavingBehavior)1, displayNameProvider, excelSchemaProvider, dataSourceTypes, null, new CustomQueryValidator(), null) {
        }
        /// <summary>
        /// Goes straight to the base constructor with the same fixed credentials-saving behavior as
        /// the chain above, so callers of this overload cannot choose it; every other argument
        /// passes through unchanged.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage,
                                        IParameterService parameterService,
                                        ISolutionTypesProvider solutionTypesProvider,
                                        IConnectionStringsProvider connectionStringsProvider,
                                        IDBSchemaProvider dbSchemaProvider,
                                        IDBSchemaProviderEx dbSchemaProviderEx,
                                        IDataSourceNameCreationService dataSourceNameCreationService,
                                        OperationMode operationMode,
                                        SqlWizardOptions sqlWizardOptions,
                                        IDisplayNameProvider displayNameProvider,
                                        IExcelSchemaProvider excelSchemaProvider,
                                        DataSourceTypes dataSourceTypes,
                                        IEnumerable<ProviderLookupItem> dataProviders,
                                        ICustomQueryValidator customQueryValidator,
                                        IDataDirectoryPatchingService dataDirectoryPatchingService) 
            : base(connectionStorage, 
                    parameterService, 
                    solutionTypesProvider, 
                    connectionStringsProvider, 
                    dbSchemaProvider, 
                    dbSchemaProviderEx, 
                    dataSourceNameCreationService, 
                    operationMode, 
                    sqlWizardOptions,
                    (SensitiveInfoSavingBehavior)1,
                    displayNameProvider, 
                    excelSchemaProvider, 
                    dataSourceTypes,
                    dataProviders,
                    customQueryValidator,
                    dataDirectoryPatchingService) {
        }
        /// <summary>
        /// Full overload where the constructor chain ends: every argument, the credentials-saving
        /// behavior included, reaches the base constructor unchanged.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage,
                                        IParameterService parameterService,
                                        ISolutionTypesProvider solutionTypesProvider,
                                        IConnectionStringsProvider connectionStringsProvider,
                                        IDBSchemaProvider dbSchemaProvider,
                                        IDBSchemaProviderEx dbSchemaProviderEx,
                                        IDataSourceNameCreationService dataSourceNameCreationService,
                                        OperationMode operationMode,
                                        SqlWizardOptions sqlWizardOptions,
                                        SensitiveInfoSavingBehavior databaseCredentialsSavingBehavior,
                                        IDisplayNameProvider displayNameProvider,
                                        IExcelSchemaProvider excelSchemaProvider,
                                        DataSourceTypes dataSourceTypes, 
                                        IEnumerable<ProviderLookupItem> dataProviders, 
                                        ICustomQueryValidator customQueryValidator, 
                                        IDataDirectoryPatchingService dataDirectoryPatchingService)
            : base(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, dataSourceNameCreationService, operationMode, sqlWizardOptions,
                databaseCredentialsSavingBehavior, displayNameProvider, excelSchemaProvider, dataSourceTypes, dataProviders, customQueryValidator, dataDirectoryPatchingService) {
        }
        /// <summary>
        /// Takes the SQL options, credentials-saving behavior and provider list from
        /// wizardSettings.SqlWizardSettings. Both wizardSettings and its SqlWizardSettings must be
        /// non-null, or construction throws NullReferenceException. EFWizardSettings is not read
        /// here.
        /// </summary>
        public DataSourceWizardUIClient(IConnectionStorageService connectionStorage,
                                IParameterService parameterService,
                                ISolutionTypesProvider solutionTypesProvider,
                                IConnectionStringsProvider connectionStringsProvider,
                                IDBSchemaProvider dbSchemaProvider,
                                IDBSchemaProviderEx dbSchemaProviderEx,
                                IDataSourceNameCreationService dataSourceNameCreationService,
                                OperationMode operationMode,
                                DataSourceWizardSettings wizardSettings,
                                IDisplayNameProvider displayNameProvider,
                                IExcelSchemaProvider excelSchemaProvider,
                                DataSourceTypes dataSourceTypes,
                                ICustomQueryValidator customQueryValidator,
                                IDataDirectoryPatchingService dataDirectoryPatchingService) 
            : base(connectionStorage, parameterService, solutionTypesProvider, connectionStringsProvider, dbSchemaProvider, dbSchemaProviderEx, dataSourceNameCreationService, operationMode, wizardSettings.SqlWizardSettings.ToSqlWizardOptions(),
                wizardSettings.SqlWizardSettings.DatabaseCredentialsSavingBehavior, displayNameProvider, excelSchemaProvider, dataSourceTypes, wizardSettings.SqlWizardSettings.GetProvidersList(), 
                customQueryValidator, dataDirectoryPatchingService) {
        }
        /// <summary>
        /// Sealed, so derived clients extend registration through the protected overload instead.
        /// The container is matched against ViewModelSourceIntegrityContainer first. The base
        /// registrations then run, and the page view models are added last, using the matched
        /// container.
        /// </summary>
        public sealed override void RegisterDependencies(DevExpress.Utils.IoC.IntegrityContainer container) {
            var viewModelSourceIntegrityContainer = DevExpress.Utils.Guard.ArgumentMatchType<ViewModelSourceIntegrityContainer>(container, "container");
            base.RegisterDependencies(container);
            RegisterDependencies(viewModelSourceIntegrityContainer);
        }
        /// <summary>
        /// Derived clients override this to add their own mappings and call it to keep these. Each
        /// RegisterViewModel call ties one page view interface to the WPF page class to be created
        /// for it.
        /// </summary>
        protected virtual void RegisterDependencies(ViewModelSourceIntegrityContainer container) {
            base.RegisterDependencies(container);
            container.RegisterViewModel<IChooseDataSourceTypePageView, ChooseDataSourceTypePage>();
            container.RegisterViewModel<IChooseDataSourceNamePageView, ChooseDataSourceNamePage>();
            container.RegisterViewModel<IChooseEFDataMemberPageView, ChooseEFDataMemberPage>();
            container.RegisterViewModel<IChooseEFConnectionStringPageView, ChooseEFConnectionStringPage>();
            container.RegisterViewModel<IChooseEFContextPageView, ChooseEFContextPage>();
            container.RegisterViewModel<IConfigureEFStoredProceduresPageView, ConfigureEFStoredProceduresPage>();
            container.RegisterViewModel<IConfigureEFConnectionStringPageView, ConfigureEFConnectionStringPage>();
            container.RegisterViewModel<IConnectionPropertiesPageView, ConnectionPropertiesPage>();
            container.RegisterViewModel<IChooseConnectionPageView, ChooseConnectionPage>();
            container.RegisterViewModel<ISaveConnectionPageView, SaveConnectionPage>();
            container.RegisterViewModel<IConfigureQueryPageView, ConfigureQueryPage>();
            container.RegisterViewModel<IConfigureParametersPageView, ConfigureParametersPage>();
            container.RegisterViewModel<IMultiQueryConfigurePageView, MultiQueryConfigurePage>();
            container.RegisterViewModel<IMultiQueryConfigureParametersPageView, MultiQueryConfigureParametersPage>();
            container.RegisterViewModel<IChooseFilePageView, ChooseFilePage>();
            container.RegisterViewModel<IChooseFileOptionsPageView, ChooseFileOptionsPage>();
            container.RegisterViewModel<IChooseExcelFileDataRangePageView, ChooseExcelFileDataRangePage>();
            container.RegisterViewModel<IConfigureExcelFileColumnsPageView, ConfigureExcelFileColumnsPage>();
            container.RegisterViewModel<IChooseObjectAssemblyPageView, ChooseObjectAssemblyPage>();
            container.RegisterViewModel<IChooseObjectTypePageView, ChooseObjectTypePage>();
            container.RegisterViewModel<IChooseObjectMemberPageView, ChooseObjectMemberPage>();
            container.RegisterViewModel<IObjectMemberParametersPageView, ObjectMemberParametersPage>();
            container.RegisterViewModel<IChooseObjectBindingModePageView, ChooseObjectBindingModePage>();
            container.RegisterViewModel<IChooseObjectConstructorPageView, ChooseObjectConstructorPage>();
            container.RegisterViewModel<IObjectConstructorParametersPageView, ObjectConstructorParametersPage>();
            container.RegisterViewModel<IConfigureEFFiltersPageView, ConfigureEFFiltersPage>();
            container.RegisterViewModel<IChooseJsonSourcePageView, ChooseJsonSourcePage>();
            container.RegisterViewModel<IChooseJsonSchemaPageView, ChooseJsonSchemaPage>();
            container.RegisterViewModel<IChooseXPObjectSourceEntityTypePageView, ChooseXPObjectSourceEntityTypePage>();
            container.RegisterViewModel<IChooseXPObjectSourceConnectionTypePageView, ChooseXPObjectSourceConnectionTypePage>();
        }
    }
    /// <summary>
    /// Offers no parameters: CanCreateParameters is false and Parameters is an empty sequence. The
    /// string properties and both methods throw NotSupportedException, so only callers that check
    /// CanCreateParameters before using them avoid those exceptions.
    /// </summary>
    class FakeParameterService : ImmutableObject, IParameterService {
        string IParameterService.AddParameterString { get { throw new NotSupportedException(); } }
        bool IParameterService.CanCreateParameters { get { return false; } }
        string IParameterService.CreateParameterString { get { throw new NotSupportedException(); } }
        IEnumerable<DevExpress.Data.IParameter> IParameterService.Parameters { get { return Enumerable.Empty<DevExpress.Data.IParameter>(); } }

        void IParameterService.AddParameter(DevExpress.Data.IParameter parameter) {
            throw new NotSupportedException();
        }

        DevExpress.Data.IParameter IParameterService.CreateParameter(Type type) {
            throw new NotSupportedException();
        }
    }
    [POCOViewModel]
    public class ChooseXPObjectSourceConnectionTypePage : WizardPageBase, IChooseXPObjectSourceConnectionTypePageView {
        /// <summary>
        /// Private backing delegate for the interface's Changed event, so subscribers can attach
        /// only through IChooseXPObjectSourceConnectionTypePageView.
        /// </summary>
        event EventHandler changed;
        event EventHandler IChooseXPObjectSourceConnectionTypePageView.Changed {
            add {
                this.changed += value;
            }
            remove {
                this.changed -= value;
            }
        }
        public override string Description { get { return DataAccessUILocalizer.GetString(DataAccessUIStringId.WizardPageChooseXPObjectSourceConnectionType); } }
        /// <summary>
        /// Virtual so that, when the page is created as a POCO view model, the generated setter
        /// calls OnUseDefaultDataLayerChanged after a change.
        /// </summary>
        public virtual bool UseDefaultDataLayer { get; set; }
        /// <summary>
        /// Raises Changed for a UseDefaultDataLayer change; the null-conditional call skips raising
        /// when nothing is subscribed.
        /// </summary>
        protected void OnUseDefaultDataLayerChanged() {
            changed?.Invoke(this, EventArgs.Empty);
        }
    }
    [POCOViewModel]
    public class ChooseJsonSchemaPage : WizardPageBase, IChooseJsonSchemaPageView {
        /// <summary>
        /// Flattened model of the whole schema, set in Initialize. The interface's Schema always
        /// returns this, while the public Schema holds only the part under RootElement.
        /// </summary>
        JsonSchemaNode[] root;
        public override string Description { get { return DataAccessUILocalizerExtensions.GetString(DataAccessUIStringId.WizardPageChooseJsonSchema); } }
        JsonSchemaNode[] IChooseJsonSchemaPageView.Schema { get { return root; } }
        public virtual JsonSchemaNode[] Schema { get; protected set; }
        public virtual string RootElement { get; set; }
        public virtual IEnumerable<string> Roots { get; protected set; }
        /// <summary>
        /// root must be assigned before RootElement, because setting RootElement can call
        /// OnRootElementChanged, which reads root. roots is copied with ToList, so a null array
        /// throws ArgumentNullException. Schema is set explicitly afterwards, so it is filled even
        /// when that callback does not run, for example when the page is not a POCO proxy.
        /// </summary>
        void IChooseJsonSchemaPageView.Initialize(JsonSchemaNode schema, string rootElement, string[] roots) {
            root = schema.GetFlatModel();
            Roots = roots.ToList();
            RootElement = rootElement;
            // With RootElement null or empty the whole flat model is used. Otherwise the first
            // node whose GetFullName equals RootElement is flattened; First throws
            // InvalidOperationException if no node matches.
            Schema = string.IsNullOrEmpty(RootElement) ? root : root.First(node => node.GetFullName() == RootElement).GetFlatModel();
        }
        /// <summary>
        /// Reruns the same selection each time RootElement changes. Before Initialize, root is
        /// null, so a non-empty RootElement makes First throw ArgumentNullException.
        /// </summary>
        protected void OnRootElementChanged() {
            Schema = string.IsNullOrEmpty(RootElement) ? root : root.First(node => node.GetFullName() == RootElement).GetFlatModel();
        }
    }
    [POCOViewModel]
    public class ChooseJsonSourcePage : WizardPageBase, IChooseJsonSourcePageView {
        /// <summary>
        /// The page opens a file dialog only through this accessor, which is set once in the
        /// constructor.
        /// </summary>
        readonly IOpenFileDialogAccessor openFileDialogAccessor;
        public override string Description { get { return DataAccessUILocalizerExtensions.GetString(DataAccessUIStringId.WizardPageChooseJsonSource); } }
        public ChooseJsonSourcePage(IOpenFileDialogAccessor openFileDialogAccessor) {
            this.openFileDialogAccessor = openFileDialogAccessor;
        }
        /// <summary>
        /// Filters the dialog to JSON files; if the dialog is cancelled, FilePath keeps its value.
        /// A confirmed choice rebuilds the full path from DirectoryName and Name, and setting
        /// FilePath raises Changed through OnChanged.
        /// </summary>
        public void SelectFile() {
            openFileDialogAccessor.DoWithService((dialog) => {
                dialog.Filter = FileNameFilterStrings.Json;
                if(dialog.ShowDialog())
                    FilePath = Path.Combine(dialog.File.DirectoryName, dialog.File.Name);
            });
        }
        /// <summary>
        /// All four input properties name OnChanged as their change callback, so editing any of
        /// them raises the same Changed event.
        /// </summary>
        [BindableProperty(OnPropertyChangedMethodName = "OnChanged")]
        public virtual JsonConnectionType ConnectionType { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "OnChanged")]
        public virtual string FilePath { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "OnChanged")]
        public virtual string Json { get; set; }
        [BindableProperty(OnPropertyChangedMethodName = "OnChanged")]
        public virtual string Uri { get; set; }
        public event EventHandler Changed;
        protected virtual void OnChanged() {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
    [POCOViewModel]
    public class ChooseXPObjectSourceEntityTypePage : WizardPageBase, IChooseXPObjectSourceEntityTypePageView {
        /// <summary>
        /// The only page here whose description is a fixed English string rather than a localized
        /// one.
        /// </summary>
        public override string Description { get { return "Choose an entity type."; } }
        public virtual IEnumerable<Type> Types { get; set; }
        public virtual Type EntityType { get; set; }
        /// <summary>
        /// Every item must be a DXTypeInfo. Cast and Select are deferred, so a wrong item type
        /// throws InvalidCastException only when Types is enumerated. ResolveType runs again on
        /// every enumeration.
        /// </summary>
        public void Initialize(System.Collections.IEnumerable entityTypes) {
            Types = entityTypes.Cast<DXTypeInfo>().Select(typeInfo => typeInfo.ResolveType());
        }
    }
}
