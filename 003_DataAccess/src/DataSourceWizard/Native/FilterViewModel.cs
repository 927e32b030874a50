/*
 * Holds the state the filter dialog binds to: the filter string being edited, the columns it can
 * reference, the existing parameters, the presenter and the parameter service. Instances come from
 * Create, which builds them through ViewModelSource, so the generated type can add change
 * notification to the virtual FilterString. All members except FilterString are fixed at
 * construction.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System.Collections.Generic;
	using DevExpress.Mvvm.DataAnnotations;
	using DevExpress.Mvvm.POCO;
	using DevExpress.DataAccess.Native.Filtering;
	using DevExpress.Xpf.Editors.Filtering;
	using DevExpress.Xpf.DataAccess.Native.Editors;
	using DevExpress.Data;
	using DevExpress.DataAccess.Wizard.Services;

	[POCOViewModel]
	public class FilterViewModel {
		readonly IEditorApplier<FilterStringEditor> filterEditorApplier;
		readonly PropertyInfoCollection properties;
		readonly IEnumerable<IParameter> existingParameters;
		readonly IFilterPresenter filterPresenter;
		readonly IParameterService parameterService;

		public static FilterViewModel Create(string filterString,
			PropertyInfoCollection properties, IEnumerable<IParameter> existingParameters,
			IFilterPresenter filterPresenter, IParameterService parameterService) {
			return ViewModelSource.Create(() => new FilterViewModel(filterString,
				properties, existingParameters, filterPresenter, parameterService));
		}
		protected FilterViewModel(string filterString, PropertyInfoCollection properties,
			IEnumerable<IParameter> existingParameters, IFilterPresenter filterPresenter,
			IParameterService parameterService) {
			this.FilterString = filterString;
			// The applier executes ApplyFilterCommand on every connected FilterStringEditor.
			// FilterView2 calls Apply on it before it reads FilterString on OK or Cancel, so
			// editor changes are reflected in the copied string.
			this.filterEditorApplier = new EditorApplier<FilterStringEditor>(x => x.ApplyFilterCommand.Execute(null));
			this.properties = properties;
			this.existingParameters = existingParameters;
			this.filterPresenter = filterPresenter;
			this.parameterService = parameterService;
		}
		public virtual string FilterString { get; set; }
		public IEditorApplier<FilterStringEditor> FilterEditorApplier { get { return filterEditorApplier; } }
		public PropertyInfoCollection Properties { get { return properties; } }
		public IEnumerable<IParameter> ExistingParameters { get { return existingParameters; } }
		public IFilterPresenter FilterPresenter { get { return filterPresenter; } }
		public IParameterService ParameterService { get { return parameterService; } }
	}
}
