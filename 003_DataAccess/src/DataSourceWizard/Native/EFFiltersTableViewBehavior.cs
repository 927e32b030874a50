/*
 * Adds entity-filter editing to the grid table view that lists DBSet filters. Cell changes are
 * committed while editing. When a row's DBSet column is set and the row has no filter string yet,
 * the filter dialog is opened through the filters view model. When the DBSet lookup editor opens,
 * its items are rebuilt from the sets still available. The dialog services and the parameter
 * service arrive through dependency properties and are handed to each new FilterView2.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System.Linq;
	using System.Windows;
	using DevExpress.DataAccess.UI.EntityFramework;
	using DevExpress.DataAccess.UI.Localization;
	using DevExpress.DataAccess.Wizard.Services;
	using DevExpress.Mvvm.Native;
	using DevExpress.Mvvm.UI.Interactivity;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Editors.Filtering;
	using DevExpress.Xpf.Grid;
	using DevExpress.Xpf.Grid.LookUp;

	public class EFFiltersTableViewBehavior : Behavior<TableView> {
		public static readonly DependencyProperty FiltersViewModelProperty;
		public static readonly DependencyProperty FilterStringEditorDialogAccessorProperty;
		public static readonly DependencyProperty MessageBoxAccessorProperty;
		public static readonly DependencyProperty ParameterServiceProperty;
		/// <summary>
		/// Holds the name of the DBSetName property and is used to recognise the DBSet column by
		/// field name. It is read through an expression, so it follows a rename of that property.
		/// </summary>
		static readonly string DBSetNamePropertyName;

		static EFFiltersTableViewBehavior() {
			DBSetNamePropertyName =
				ExpressionHelper.GetPropertyName<DBSetFilterViewModel, string>(x => x.DBSetName);

			DependencyPropertyRegistrator<EFFiltersTableViewBehavior>.New()
				.Register(d => d.FiltersViewModel, out FiltersViewModelProperty, (EFFiltersViewModel)null)
				.Register(d => d.FilterStringEditorDialogAccessor, out FilterStringEditorDialogAccessorProperty, (IFilterStringEditorDialogAccessor)null)
				.Register(d => d.MessageBoxAccessor, out MessageBoxAccessorProperty, (IMessageBoxAccessor)null)
				.Register(d => d.ParameterService, out ParameterServiceProperty, (IParameterService)null);
		}

		public EFFiltersViewModel FiltersViewModel {
			get { return (EFFiltersViewModel)GetValue(FiltersViewModelProperty); }
			set { SetValue(FiltersViewModelProperty, value); }
		}
		public IFilterStringEditorDialogAccessor FilterStringEditorDialogAccessor {
			get { return (IFilterStringEditorDialogAccessor)GetValue(FilterStringEditorDialogAccessorProperty); }
			set { SetValue(FilterStringEditorDialogAccessorProperty, value); }
		}
		public IMessageBoxAccessor MessageBoxAccessor {
			get { return (IMessageBoxAccessor)GetValue(MessageBoxAccessorProperty); }
			set { SetValue(MessageBoxAccessorProperty, value); }
		}
		public IParameterService ParameterService {
			get { return (IParameterService)GetValue(ParameterServiceProperty); }
			set { SetValue(ParameterServiceProperty, value); }
		}

		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.CellValueChanging += OnCellValueChanging;
			AssociatedObject.CellValueChanged += OnCellValueChanged;
			AssociatedObject.ShownEditor += OnShownEditor;
		}
		protected override void OnDetaching() {
			base.OnDetaching();
			AssociatedObject.CellValueChanging -= OnCellValueChanging;
			AssociatedObject.CellValueChanged -= OnCellValueChanged;
			AssociatedObject.ShownEditor -= OnShownEditor;
		}

		/// <summary>
		/// Committing inside CellValueChanging pushes the new editor value to the row while the
		/// edit is still in progress.
		/// </summary>
		void OnCellValueChanging(object sender, CellValueChangedEventArgs e) {
			TableView view = (TableView)sender;
			view.CommitEditing();
		}
		void OnCellValueChanged(object sender, CellValueChangedEventArgs e) {
			// Without a bound filters view model, the change is ignored.
			if(FiltersViewModel == null) return;
			if(e.Column.FieldName == DBSetNamePropertyName) {
				var row = (DBSetFilterViewModel)e.Row;
				// A dialog is requested only for a row whose filter string is null or empty, so
				// choosing another set for a row that already has a filter leaves that filter as
				// it is. The view is passed as a factory delegate, so the view model decides when
				// to build it, using the service values current at that moment.
				if(row != null && string.IsNullOrEmpty(row.Filter.FilterString)) {
					FiltersViewModel.EditFilter(() => new FilterView2(ParameterService, FilterStringEditorDialogAccessor, MessageBoxAccessor), row);
				}
			}
		}
		void OnShownEditor(object sender, EditorEventArgs e) {
			if(FiltersViewModel == null) return;
			if(e.Column.FieldName == DBSetNamePropertyName) {
				var editor = (LookUpEdit)e.Editor;
				var items = FiltersViewModel.AvailableDBSets;
				// If the editor already shows a chosen set rather than the placeholder text, that
				// set is put first and merged with the available ones, so the current value stays
				// selectable; Union also drops a duplicate. Example: text Orders with available
				// Customers and Orders gives Orders, Customers.
				if(editor.Text != DataAccessUILocalizer.GetString(DataAccessUIStringId.WizardPageConfigureEFFilters_ChooseEntityPlaceholder)) {
					items = editor.Text.Yield().Union(items);
				}
				editor.ItemsSource = items;
			}
		}
	}
}
