/*
 * Base for wizard pages that edit a list of parameters. It keeps the parameter service and watches
 * the current Parameters collection and each of its items. When the list or an item changes, it
 * re-raises CanFinish and CanGoForward, so the wizard buttons follow validation errors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	public abstract class ParametersPageBase : WizardPageBase {
		readonly IParameterService parameterService;

		protected ParametersPageBase(IParameterService parameterService) {
			Guard.ArgumentNotNull(parameterService, "parameterService");
			this.parameterService = parameterService;
		}

		public IParameterService ParameterService { get { return parameterService; } }
		public virtual ObservableCollection<ParameterViewModel> Parameters { get; protected set; }

		/// <summary>
		/// By the POCO convention these run around each assignment to Parameters, so handlers leave
		/// the old collection before attaching to the new one.
		/// </summary>
		protected void OnParametersChanging() {
			Unsubscribe();
		}
		protected void OnParametersChanged() {
			Subscribe();
		}

		void Unsubscribe() {
			// Do skips a null collection, as before the first assignment.
			Parameters.Do(x => {
				x.CollectionChanged -= OnParameterPropertyChanged;
				x.OfType<INotifyPropertyChanged>().ForEach(p => p.PropertyChanged -= OnParameterPropertyChanged);
			});
		}
		void Subscribe() {
			Parameters.Do(x => {
				x.CollectionChanged += OnParameterPropertyChanged;
				x.OfType<INotifyPropertyChanged>().ForEach(p => p.PropertyChanged += OnParameterPropertyChanged);
			});
		}

		/// <summary>
		/// Typed on EventArgs so one handler serves both collection and property change events.
		/// </summary>
		void OnParameterPropertyChanged(object sender, System.EventArgs e) {
			RaisePropertiesChanged(() => CanFinish, () => CanGoForward);
		}

		public IEnumerable<IParameter> ParameterServiceParameters {
			get {
				return parameterService.Parameters;
			}
		}

		public bool CanFinish {
			get {
				if(Parameters == null) return true;
				// A missing or empty collection counts as valid; otherwise every item must report
				// no IDataErrorInfo errors.
				return Parameters.All(x => !IDataErrorInfoHelper.HasErrors(x));
			}
		}
		public bool CanGoForward {
			get {
				if(Parameters == null) return true;
				return Parameters.All(x => !IDataErrorInfoHelper.HasErrors(x));
			}
		}
	}
}
