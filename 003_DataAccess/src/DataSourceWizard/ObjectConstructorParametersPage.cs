/*
 * Two wizard page view models, one for object constructor parameters and one for object member
 * parameters, share the same shape. Initialize wraps each incoming parameter in a fixed
 * ParameterViewModel tied to the parameter service's list. GetParameters hands the edited view
 * models back to the wizard.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm.DataAnnotations;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	[POCOViewModel]
	public class ObjectConstructorParametersPage : ParametersPageBase, IObjectConstructorParametersPageView {
		public ObjectConstructorParametersPage(IParameterService parameterService)
			: base(parameterService) { }

		public override string Description { get { return DataAccessUIStringId.WizardPageObjectConstructorParameters.GetString(); } }

		IEnumerable<IParameter> IObjectConstructorParametersPageView.GetParameters() {
			return Parameters;
		}

		void IObjectConstructorParametersPageView.Initialize(IEnumerable<IParameter> parameters) {
			// Replacing the collection, rather than filling it, passes through the base class's
			// change hooks, which move the validation subscriptions to the new items.
			Parameters = new ObservableCollection<ParameterViewModel>(parameters.Select(x => ParameterViewModel.Create(x, ParameterServiceParameters, true)));
		}
	}
	[POCOViewModel]
	public class ObjectMemberParametersPage : ParametersPageBase, IObjectMemberParametersPageView {
		public ObjectMemberParametersPage(IParameterService parameterService)
			: base(parameterService) { }

		public override string Description { get { return DataAccessUIStringId.WizardPageObjectMemberParameters.GetString(); } }

		IEnumerable<IParameter> IObjectMemberParametersPageView.GetParameters() {
			// The view models themselves are returned, so edits made on the page are what the
			// wizard reads.
			return Parameters;
		}

		void IObjectMemberParametersPageView.Initialize(IEnumerable<IParameter> parameters) {
			Parameters = new ObservableCollection<ParameterViewModel>(parameters.Select(x => ParameterViewModel.Create(x, ParameterServiceParameters, true)));
		}
	}
}
