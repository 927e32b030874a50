/*
 * POCO view model that carries what a data source wizard dialog needs: the parameter service, the
 * data source model, the type of the first page and the service registry entries. Instances come
 * from Create, which goes through ViewModelSource. The constructor is protected, so outside code
 * obtains instances only through Create.
 */
using System;
using System.Collections.Generic;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.DataAccess.DataSourceWizard;

namespace DevExpress.Xpf.DataAccess.Native {
    [POCOViewModel]
    public class DataSourceWizardViewModel : BindableBase {
        /// <summary>
        /// ViewModelSource.Create builds an instance of a runtime-generated subtype of this class,
        /// not of the class itself.
        /// </summary>
        public static DataSourceWizardViewModel Create(IParameterService parameterService, IDataSourceModel dataSourceModel, Type firstPageType, IEnumerable<EntryBase> servicesRegistry) {
            return ViewModelSource.Create(()=> new DataSourceWizardViewModel(parameterService, dataSourceModel, firstPageType, servicesRegistry));
        }

        protected DataSourceWizardViewModel(IParameterService parameterService, IDataSourceModel dataSourceModel, Type firstPageType, IEnumerable<EntryBase> servicesRegistry) {
            ParameterService = parameterService;
            DataSourceModel = dataSourceModel;
            FirstPageType = firstPageType;
            ServicesRegistry = servicesRegistry;
        }

        /// <summary>
        /// All four properties are set once in the constructor, and their private setters keep
        /// outside code from replacing them.
        /// </summary>
        public IParameterService ParameterService { get; private set; }
        public IDataSourceModel DataSourceModel { get; private set; }
        public Type FirstPageType { get; private set; }
        public IEnumerable<EntryBase> ServicesRegistry { get; private set; }
    }
}
