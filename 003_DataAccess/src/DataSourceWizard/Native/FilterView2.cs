/*
 * Acts as the filter view for a filter presenter by showing a modal dialog bound to a
 * FilterViewModel through an injected dialog accessor. The presenter registers itself, then
 * supplies columns, existing parameters and the current filter string before calling Start. On OK
 * or Cancel, the edited string is copied back and the matching event fires. The dialog stays open
 * unless the presenter has called Stop in response. Warnings go to a message box service.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using DevExpress.Data;
	using DevExpress.DataAccess.Native.Filtering;
	using DevExpress.DataAccess.UI;
	using DevExpress.DataAccess.UI.Localization;
	using DevExpress.DataAccess.Wizard.Services;
	using DevExpress.Mvvm;
	using DevExpress.Mvvm.Native;
	using DevExpress.Utils;
	using DevExpress.Xpf.DataAccess.Native;
	using DevExpress.Xpf.Editors.Filtering;

	public class FilterView2 : IFilterView {
		/// <summary>
		/// Set by Stop. The dialog's OK and Cancel handlers read it to decide whether closing is
		/// allowed.
		/// </summary>
		bool canStop;
		IFilterPresenter presenter;
		readonly IParameterService parameterService;
		readonly IFilterStringEditorDialogAccessor filterStringEditorDialogAccessor;
		readonly IMessageBoxAccessor messageBoxAccessor;
		readonly PropertyInfoCollection properties;
		readonly Collection<IParameter> existingParameters;
		string filterString;
		EventHandler cancel;
		EventHandler ok;

		public FilterView2(IParameterService parameterService,
			IFilterStringEditorDialogAccessor filterStringEditorDialogAccessor, IMessageBoxAccessor messageBoxAccessor) {
			this.parameterService = parameterService;
			this.filterStringEditorDialogAccessor = filterStringEditorDialogAccessor;
			this.messageBoxAccessor = messageBoxAccessor;
			this.properties = new PropertyInfoCollection();
			this.existingParameters = new Collection<IParameter>();
		}

		string IFilterView.FilterString {
			get { return this.filterString; }
			set { this.filterString = value; }
		}
		event EventHandler IView<IFilterPresenter>.Cancel {
			add { this.cancel += value; }
			remove { this.cancel -= value; }
		}
		event EventHandler IView<IFilterPresenter>.Ok {
			add { this.ok += value; }
			remove { this.ok -= value; }
		}
		void IView<IFilterPresenter>.BeginUpdate() {
		}
		void IView<IFilterPresenter>.EndUpdate() {
		}
		void IView<IFilterPresenter>.RegisterPresenter(IFilterPresenter presenter) {
			this.presenter = presenter;
		}
		void IFilterView.SetColumnsInfo(IEnumerable<FilterViewTableInfo> info) {
			this.properties.Clear();
			foreach(var tableInfo in info) {
				foreach(var column in tableInfo.Columns) {
					// Each column becomes a property whose id and caption are both table dot
					// column. For example, table Orders and column Total give Orders.Total.
					var id = string.Format("{0}.{1}", tableInfo.TableName, column.ColumnName);
					var caption = string.Format("{0}.{1}", tableInfo.TableName, column.ColumnName);
					this.properties.Add(new PropertyInfo(id, caption, column.ColumnType));
				}
			}
		}
		void IFilterView.SetExistingParameters(IEnumerable<IParameter> parameters) {
			this.existingParameters.Clear();
			foreach(var parameter in parameters)
				this.existingParameters.Add(parameter);
		}
		void IView<IFilterPresenter>.Start() {
			// Without a dialog accessor, nothing is shown and neither event is raised.
			if(this.filterStringEditorDialogAccessor == null) return;
			this.filterStringEditorDialogAccessor.DoWithService(dialog => {
				var viewModel = FilterViewModel.Create(this.filterString, this.properties, this.existingParameters,
					this.presenter, parameterService);

				var commands = new OkCancelCommandManager().GenerateCommands(
				e => {
					// The connected filter editors are applied first, so that pending edits reach
					// the view model's FilterString before it is copied and the Ok handlers run.
					this.Prepare(viewModel);
					this.ok.Do(x => x(this, EventArgs.Empty));
					// Closing is cancelled unless a handler has called Stop. Once canStop is set
					// it is never cleared, so later closes are not blocked.
					e.Cancel = !this.canStop;
				}, e => {
					// Cancel also copies the edited string back before the Cancel handlers run.
					this.Prepare(viewModel);
					this.cancel.Do(x => x(this, EventArgs.Empty));
					e.Cancel = !this.canStop;
				});
				dialog.ShowDialog(commands, DataAccessUILocalizer.GetString(DataAccessUIStringId.FiltersView), viewModel);
			});
		}
		void IView<IFilterPresenter>.Stop() {
			this.canStop = true;
		}
		void IView<IFilterPresenter>.Warning(string message) {
			// With no message box accessor, the warning is dropped.
			if(this.messageBoxAccessor == null) return;
			this.messageBoxAccessor.DoWithService(dialog => {
				dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle),
					MessageButton.OK, MessageIcon.Warning);
			});
		}
		void Prepare(FilterViewModel viewModel) {
			viewModel.FilterEditorApplier.Apply();
			this.filterString = viewModel.FilterString;
		}
	}
}
