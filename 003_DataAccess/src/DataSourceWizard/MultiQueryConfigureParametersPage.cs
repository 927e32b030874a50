/*
 * View model for the wizard page that edits the parameters of several queries. Initialize wraps
 * each parameter in a QueryParameterViewModel and takes a map of query names to fixed flags: every
 * query in the map can be previewed, but only those marked not fixed accept added or removed
 * parameters. The commands edit base.Parameters and then raise notifications for the Parameters
 * projection. GetParameters and SelectedQueryName hand the result, and the query chosen for
 * preview, back to the wizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.Filtering;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;


namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	[POCOViewModel]
	public class MultiQueryConfigureParametersPage : ParametersPageBase, IMultiQueryConfigureParametersPageView {
		readonly IPreviewDialogAccessor previewDialogAccessor;
		/// <summary>
		/// Supplied by Initialize and invoked by Preview to build the data shown in the preview
		/// dialog.
		/// </summary>
		Func<PreviewData> getPreviewDataFunc;
		string selectedQuery = string.Empty;

		public MultiQueryConfigureParametersPage(IParameterService parameterService, IPreviewDialogAccessor previewDialogAccessor)
			: base(parameterService) {
			this.previewDialogAccessor = previewDialogAccessor;
		}

		public override string Description { 
			get { return DataAccessUIStringId.WizardPageConfigureParameters.GetString(); } }

		public virtual QueryParameterViewModel SelectedParameter { get; set; }
		/// <summary>
		/// A fresh array on each read, cast from the base collection; the view binds to it, hence
		/// the explicit notification after every change to base.Parameters.
		/// </summary>
		public IEnumerable<QueryParameterViewModel> Parameters { get { return base.Parameters.Cast<QueryParameterViewModel>().ToArray(); } }
		public event EventHandler<ParameterRenamedEventArgs> ParameterRenamed;

		public void Preview(string queryName) {
			if(!QueriesToPreview.Contains(queryName)) return;
			// Stored before the callback runs, so SelectedQueryName already names this query while
			// the preview data is built.
			selectedQuery = queryName;
			previewDialogAccessor.DoWithService(dialog => dialog.ShowDialog(MessageButton.OK,
				DataAccessUILocalizer.GetString(DataAccessUIStringId.Button_Preview), getPreviewDataFunc().Data));
		}

		public bool CanPreview(string queryName) {
			return QueriesToPreview.Contains(queryName);
		}

		public void AddParameter(string queryName) {
			if(!CanAddParameter(queryName)) return;
			// Picks a name the predicate reports as unused; names clash only within the same
			// query, or across all queries when queryName is null. New parameters start as int
			// with that type's default value.
			string name = ExternalParameterHelper.GenerateParameterName(s =>
				Parameters.Where(r => queryName == null || r.QueryName == queryName).Any(p => s == p.Name));
			var type = typeof(int);
			base.Parameters.Add(
				ParameterViewModel.Create(
				new QueryParameterInternal(queryName, name, type, ValueHelper.GetDefaultValue(type)),
				ParameterServiceParameters
				));
			RaisePropertyChanged(() => Parameters);
		}

		public bool CanAddParameter(string queryName) {
			return QueriesToAdd.Contains(queryName);
		}
		public void RemoveParameter() {
			if(CanRemoveParameter()) {
				base.Parameters.Remove(SelectedParameter);
				RaisePropertyChanged(() => Parameters);
			}
		}

		public bool CanRemoveParameter() {
			QueryParameterViewModel parameter = SelectedParameter;
			return SelectedParameter != null && QueriesToAdd.Contains(parameter.QueryName);
		}

		public virtual IEnumerable<string> QueriesToPreview { get; protected set; }
		public virtual IEnumerable<string> QueriesToAdd { get; protected set; }

		string IMultiQueryConfigureParametersPageView.SelectedQueryName { get { return selectedQuery; } }

		IEnumerable<IQueryParameter> IMultiQueryConfigureParametersPageView.GetParameters() {
			return Parameters.OfType<IQueryParameter>();
		}

		void IMultiQueryConfigureParametersPageView.Initialize(IEnumerable<IQueryParameter> parameters, Dictionary<string, bool> queriesToDisplay, Func<PreviewData> getPreviewDataFunc, bool fixedParameters, bool legacyExpressionEditor) {
			// Indexing queriesToDisplay throws if a parameter belongs to a query missing from the
			// map; the map value becomes the view model's fixed flag.
			base.Parameters = new System.Collections.ObjectModel.ObservableCollection<ParameterViewModel>
				(parameters.Select(x => QueryParameterViewModel.Create(x, ParameterServiceParameters, queriesToDisplay[x.QueryName]))
			);
			RaisePropertyChanged(() => Parameters);
			this.getPreviewDataFunc = getPreviewDataFunc;
			QueriesToPreview = queriesToDisplay.Select(x => x.Key).ToArray();
			// Example: {A: true, B: false} lets both A and B be previewed but only B gain or lose
			// parameters.
			QueriesToAdd = queriesToDisplay.Where(x => !x.Value).Select(x => x.Key).ToArray();
			// Refreshes the add command's CanExecute, since QueriesToAdd just changed.
			RaiseCanExecuteChanged(() => AddParameter(string.Empty));
		}

		void RaiseParameterChanged(string queryName, string oldName, string newName) {
			ParameterRenamed?.Invoke(this, new ParameterRenamedEventArgs(queryName, oldName, newName));
		}
	}
	[POCOViewModel]
	public class QueryParameterViewModel : ParameterViewModel, IQueryParameter {
		/// <summary>
		/// Built through ViewModelSource so the POCO proxy supplies change notification for virtual
		/// members.
		/// </summary>
		public static QueryParameterViewModel Create(IQueryParameter queryParameter, IEnumerable<IParameter> sourceParameters, bool fixedParameter) {
			return ViewModelSource.Create(() => new QueryParameterViewModel(queryParameter, sourceParameters, fixedParameter));
		}

		public string QueryName { get; set; }

		protected QueryParameterViewModel(IQueryParameter queryParameter, IEnumerable<IParameter> sourceParameters, bool fixedParameter)
			: base(queryParameter, sourceParameters, fixedParameter) {
			QueryName = queryParameter.QueryName;
		}
	}
}
