/*
 * Builds the UI client that drives the data source wizard and supplies the provider that lists
 * entity types from the running application. CreateClient turns the wizard settings into SQL and
 * Entity Framework option flags and narrows the set of offered data source types. It then passes
 * these to the client together with fresh connection, query and Excel services and a solution
 * types provider from GetSolutionTypesProvider.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using DevExpress.Data.Entity;
	using DevExpress.DataAccess.Excel;
	using DevExpress.DataAccess.Native;
	using DevExpress.DataAccess.Native.EntityFramework;
	using DevExpress.DataAccess.Native.Json;
	using DevExpress.DataAccess.UI.Wizard;
	using DevExpress.DataAccess.Wizard;
	using DevExpress.DataAccess.Wizard.Model;
	using DevExpress.DataAccess.Wizard.Native;
	using DevExpress.DataAccess.Wizard.Services;
	using DevExpress.Entity.ProjectModel;
	using DevExpress.Utils;

	internal static class DataSourceWizardClientHelper {
		public static ISolutionTypesProvider GetSolutionTypesProvider() {
			// The public key token of this assembly is read once. The filter below drops every
			// type whose assembly has the same token, so types from assemblies signed with this
			// key are not offered as entity types.
			var key = typeof(DataSourceWizardClientHelper).Assembly.GetName().GetPublicKeyToken();

			// The type scan over the entry assembly is wrapped in a delegate, so it runs only when
			// the provider invokes it, not while the provider is created.
			return new RuntimeSolutionTypesProvider(() => {
				return EntityServiceHelper.GetTypes(Assembly.GetEntryAssembly(), type => {
					var other = type.Assembly.GetName().GetPublicKeyToken();
					return !key.SequenceEqual(other);
				});
			});
		}

		public static DataSourceWizardUIClient<TModel> CreateClient<TModel>(DataSourceWizardSettings settings, IParameterService parameterService)
			where TModel : class, IDataSourceModel {
			// An extra option bit with the raw value 64 is ORed onto the flags derived from the
			// SQL settings.
			var sqlOptions = settings.SqlWizardSettings.ToSqlWizardOptions() | (SqlWizardOptions)64;
			var efOptions = settings.EFWizardSettings.ToEFWizardOptions();
			var connectionStringsProvider = new RuntimeConnectionStringsProvider();
			var connectionStorageService = new ConnectionStorageService();
			var customQueryValidator = new CustomQueryValidator();
			var activedataSourceTypes = DataSourceTypes.All;
			// Json is removed from the offered types when its loader dependency cannot be loaded,
			// so the wizard does not list a source it cannot read.
			if(activedataSourceTypes.Contains(DataSourceType.Json) && !JsonLoaderHelper.TryLoadDependency(false)) {
				activedataSourceTypes.Remove(DataSourceType.Json);
			}
			var excelProvider = new ExcelSchemaProvider();

			// The client is created with OperationMode.Both. The option flags computed above are
			// assigned through the object initializer after the constructor runs.
			var client = new DataSourceWizardUIClient<TModel>(connectionStorageService, parameterService,
				DataSourceWizardClientHelper.GetSolutionTypesProvider(), connectionStringsProvider, null, null, null,
				OperationMode.Both, settings, null, excelProvider, activedataSourceTypes, customQueryValidator, null) {
					Options = sqlOptions,
					EFOptions = efOptions
				};
			return client;
		}
	}
}
