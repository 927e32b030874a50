/*
 * WPF templated controls and small data types for a query-builder UI. QueryBuilderFilterControl,
 * QueryParameterEditor and ReportParameterEditor2 each expose one dependency property for their
 * templates to bind. QueryBuilderParametersEditor manages an editable list of parameter view
 * models: adding one with a generated unique name, removing the selected one, enabling save only
 * while every parameter is valid, and showing preview data from a supplied callback in a dialog,
 * with failures sent to a message-box-backed exception handler. TableDataItem, AliasedColumns and
 * ColumnLookUpDataItem pair source data with display names and fall back to localized text or raw
 * names. AggregateItemsSourceConverter narrows the aggregation choices for an all-columns item
 * that has no table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.Filtering;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class QueryBuilderFilterControl : Control {
		public static readonly DependencyProperty EditValueProperty;

		static QueryBuilderFilterControl() {
			// Registers EditValue with a null default and overrides the default style key, so the
			// control takes its look from a style keyed on its own type.
			DependencyPropertyRegistrator<QueryBuilderFilterControl>.New()
				.Register(d => d.EditValue, out EditValueProperty, null)
				.OverrideDefaultStyleKey();
		}

		public FiltersView EditValue {
			get { return (FiltersView)GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}
	}
	public class QueryBuilderParametersEditor : Control {
		public static readonly DependencyProperty ParametersProperty;
		public static readonly DependencyProperty SelectedParameterProperty;
		public static readonly DependencyProperty ParameterServiceProperty;
		public static readonly DependencyProperty GetPreviewDataProperty;
		public static readonly DependencyProperty PreviewTemplateProperty;
		public static readonly DependencyProperty UseLegacyExpressionEditorProperty;

		/// <summary>
		/// Filled in by the PreviewTemplate registration; DoWithPreview calls it to run an action
		/// against the dialog service built from that template.
		/// </summary>
		private static readonly Action<QueryBuilderParametersEditor, Action<DevExpress.Mvvm.IDialogService>> previewAccessor;
		
		public static readonly DependencyProperty MessageBoxServiceTemplateProperty;

        private static readonly Action<QueryBuilderParametersEditor, Action<DevExpress.Mvvm.IMessageBoxService>> messageBoxServiceAccessor;

        private readonly ICommand saveCommand;
        private readonly ICommand openPreviewCommand;
        private readonly ICommand addParameterCommand;
        private readonly ICommand removeParameterCommand;
        /// <summary>
        /// Built in the constructor around DoWithMessageBoxService, so errors caught in OpenPreview
        /// are reported through the message box template.
        /// </summary>
        private readonly IExceptionHandler exceptionHandler;

        static QueryBuilderParametersEditor() {
			DependencyPropertyRegistrator<QueryBuilderParametersEditor>.New()
				.Register(d => d.Parameters, out ParametersProperty, (IList<DataSourceWizard.ParameterViewModel>)null)
                .Register(d => d.UseLegacyExpressionEditor, out UseLegacyExpressionEditorProperty, false)
                .Register(d => d.SelectedParameter, out SelectedParameterProperty, null)
				.Register(d => d.ParameterService, out ParameterServiceProperty, (IParameterService)null)
                .Register(d => d.GetPreviewData, out GetPreviewDataProperty, null)
                .RegisterServiceTemplateProperty(d => d.PreviewTemplate, out PreviewTemplateProperty, out previewAccessor)
				.RegisterServiceTemplateProperty(d => d.MessageBoxServiceTemplate, out MessageBoxServiceTemplateProperty, out messageBoxServiceAccessor)
				.OverrideDefaultStyleKey();			
        }

        public QueryBuilderParametersEditor()
        {
            openPreviewCommand = DelegateCommandFactory.Create(OpenPreview);
            addParameterCommand = DelegateCommandFactory.Create(AddParameter);
            removeParameterCommand = DelegateCommandFactory.Create(RemoveParameter);
            exceptionHandler = new WaitForm.ExceptionHandler(DoWithMessageBoxService, null);
            // The save command does nothing when executed; only its CanExecute matters. It is
            // false when Parameters is null or any parameter has errors, and true for an empty
            // list because All over no items is true.
            saveCommand = DelegateCommandFactory.Create(() => { }, () =>
                Parameters != null && Parameters.All(x => !x.HasErrors()));
        }
        public ICommand SaveCommand { get { return saveCommand; } }
        public ICommand OpenPreviewCommand { get { return openPreviewCommand; } }
        public ICommand AddParameterCommand { get { return addParameterCommand; } }
        public ICommand RemoveParameterCommand { get { return removeParameterCommand; } }
		
		public IList<DataSourceWizard.ParameterViewModel> Parameters {
			get { return (IList<DataSourceWizard.ParameterViewModel>)GetValue(ParametersProperty); }
			set { SetValue(ParametersProperty, value); }
		}

        public bool UseLegacyExpressionEditor
        {
            get { return (bool)GetValue(UseLegacyExpressionEditorProperty); }
            set { SetValue(UseLegacyExpressionEditorProperty, value); }
        }

		public DataSourceWizard.ParameterViewModel SelectedParameter {
		    get { return (DataSourceWizard.ParameterViewModel)GetValue(SelectedParameterProperty); }
		    set { SetValue(SelectedParameterProperty, value); }
		}
		public IParameterService ParameterService
		{
			get { return (IParameterService)GetValue(ParameterServiceProperty); }
			set { SetValue(ParameterServiceProperty, value); }
		}

        public Func<PreviewData> GetPreviewData
        {
            get { return (Func<PreviewData>)GetValue(GetPreviewDataProperty); }
            set { SetValue(GetPreviewDataProperty, value); }
        }

		protected void DoWithPreview(Action<DevExpress.Mvvm.IDialogService> action) { previewAccessor(this, action); }
		public DataTemplate PreviewTemplate {
			get { return (DataTemplate)GetValue(PreviewTemplateProperty); }
			set { SetValue(PreviewTemplateProperty, value); }
		}
		protected void DoWithMessageBoxService(Action<DevExpress.Mvvm.IMessageBoxService> action) { messageBoxServiceAccessor(this, action); }
		public DataTemplate MessageBoxServiceTemplate {
			get { return (DataTemplate)GetValue(MessageBoxServiceTemplateProperty); }
			set { SetValue(MessageBoxServiceTemplateProperty, value); }
		}

        void OpenPreview()
        {
            PreviewData previewData;
            
            try {
                // Errors raised by the preview callback, or by reading its result, are caught
                // below and passed to the exception handler rather than escaping the command.
                previewData = GetPreviewData.With(x => x());
                // The caption tells the user whether the preview shows a row-limited sample or all
                // rows.
                string title = previewData.IsRowLimitApplied
                    ? DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryDesignControlDataPreviewCaption)
                    : DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryDesignControlDataPreviewCaption_All);
                // Shows the preview data in a dialog with only an OK button, using the caption
                // chosen above.
                DoWithPreview(dialog => { dialog.ShowDialog(MessageButton.OK, title, previewData.Data); });
            } catch (Exception e) {
                exceptionHandler.HandleException(e);
            }
        }

        void AddParameter()
        {
            // The generator is given a predicate that reports whether a candidate name is already
            // taken, compared by exact string equality against the current list.
            string name = ExternalParameterHelper.GenerateParameterName(parameterName => Parameters.Any(x => x.Name == parameterName));
            // New parameters always start as int with that type's default value, and the user can
            // change both afterwards.
            Type type = typeof(int);
            object value = ValueHelper.GetDefaultValue(type);
            // The new view model is created with the list it joins and then appended; Parameters
            // must not be null here.
            Parameters.Add(DataSourceWizard.ParameterViewModel.Create(new QueryParameterInternal(null, name, type, value), Parameters));
        }
        void RemoveParameter()
        {
            // If nothing is selected, or the selection is not in the list, Remove finds no match
            // and the list is left unchanged.
            Parameters.Remove(SelectedParameter);
        }
    }

    public class QueryParameterEditor : Control {
		public static readonly DependencyProperty EditValueProperty;

		static QueryParameterEditor() {
			DependencyPropertyRegistrator<QueryParameterEditor>.New()
				.Register(d => d.EditValue, out EditValueProperty, null)
				.OverrideDefaultStyleKey();
		}
		public QueryParameter EditValue {
			get { return (QueryParameter)GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}
	}

	public class ReportParameterEditor : Control {
		public static readonly DependencyProperty EditValueProperty;

        private readonly ICommand saveCommand;

        static ReportParameterEditor() {
            DependencyPropertyRegistrator<ReportParameterEditor>.New()
				.Register(d => d.EditValue, out EditValueProperty, null)
                .OverrideDefaultStyleKey();
        }

        public ReportParameterEditor()
        {
            // Execute is a no-op; the command is enabled only while the edited parameter reports
            // no errors.
            saveCommand = DelegateCommandFactory.Create(() => { }, () =>
                !EditValue.HasErrors());
        }
        public ICommand SaveCommand { get { return saveCommand; } }
		public IParameter EditValue {
			get { return (IParameter)GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}
	}
	public class ReportParameterEditor2 : Control {
		public static readonly DependencyProperty ParameterProperty;

		static ReportParameterEditor2() {
			DependencyPropertyRegistrator<ReportParameterEditor2>.New()
				.Register(d => d.Parameter, out ParameterProperty, null)
				.OverrideDefaultStyleKey();
		}
		public IParameter Parameter {
			get { return (IParameter)GetValue(ParameterProperty); }
			set { SetValue(ParameterProperty, value); }
		}
	}
	public class TableDataItem
	{
		public TableDataItem(AvailableItemData originalValue, string itemDisplayName)
		{
			OriginalValue = originalValue;
			// A null display name falls back to the localized table alias text.
			ItemDisplayName = itemDisplayName ?? DataAccessLocalizer.GetString(DataAccessStringId.TableAlias);
		}

		public AvailableItemData OriginalValue { get; private set; }
		public string ItemDisplayName { get; private set; }
	}

	public class AliasedColumns
	{
		public AvailableItemData.ColumnData OriginalColumnInfo { get; private set; }
		public string ColumnDisplayName { get; private set; }

		public AliasedColumns(AvailableItemData.ColumnData columnInfo, string columnDisplayName)
		{
			OriginalColumnInfo = columnInfo;
			// A null display name falls back to the column's own name, so columnInfo must not be
			// null.
			ColumnDisplayName = columnDisplayName ?? columnInfo.Name;
		}
	}

	public class ColumnLookUpDataItem
	{
	    /// <summary>
	    /// Optional; when null, display names fall back to the raw table or column name.
	    /// </summary>
	    private readonly IDisplayNameProvider displayNameProvider;

	    public ColumnLookUpDataItem(string table, string column, IDisplayNameProvider displayNameProvider)
		{
			Table = table;
			Column = column;
	        this.displayNameProvider = displayNameProvider;
			// A null table gets the localized table alias text; otherwise the provider is asked
			// for the one-element path [table].
			TableDisplayName = IsAsterisk(Table) ? DataAccessLocalizer.GetString(DataAccessStringId.TableAlias) : GetDisplayName(new[] { table });
			// A null column gets the localized "all" text; otherwise the path is [table, column].
			// For example, table "Orders" and column "Id" ask the provider for ["Orders", "Id"],
			// and the result falls back to "Id".
			ColumnDisplayName = IsAsterisk(Column) ? DataAccessLocalizer.GetString(DataAccessStringId.ConfigureParameter_QueryParameterType_All) : GetDisplayName(new[] {table, column});
		}

		public string Table { get; private set; }
		public string TableDisplayName { get; private set; }
        public string Column { get; private set; }
		public string ColumnDisplayName { get; private set; }

		public ColumnDataItem ColumnData
		{
			get
            {
                // A null column yields an all-columns item for Table, where Table itself may also
                // be null; otherwise a plain table-and-column item.
                return Column != null ? new ColumnDataItem(Table, Column) : new ColumnDataItem(ColumnDataItem.Kind.AllColumns, Table, null); }
		}

	    /// <summary>
	    /// Returns null for no accessors and the last accessor when there is no provider or the
	    /// provider returns null, so a non-empty path always gets a name.
	    /// </summary>
	    private string GetDisplayName(string[] fieldAccessors) {
            if (fieldAccessors == null || !fieldAccessors.Any())
	            return null;
	        if(displayNameProvider == null)
                return fieldAccessors.Last();
            return displayNameProvider.GetFieldDisplayName(fieldAccessors) ?? fieldAccessors.Last();
	    }

	    private bool IsAsterisk(string item)
	    {
            // Returns true only for null; a null table or column is how this type marks the
            // all-items case.
            return item == null;
	    }
	}
    public class AggregateItemsSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a ColumnDataItem, otherwise the cast throws.
            ColumnDataItem column = (ColumnDataItem)value;
            // An all-columns item with no table offers only None and Count; every other column
            // offers every AggregationType value.
            if (column.ColumnKind == ColumnDataItem.Kind.AllColumns && column.Table == null)
                return new[] { AggregationType.None, AggregationType.Count };
            return Enum.GetValues(typeof(AggregationType));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: the converter feeds an items source, and converting back is not
            // supported.
            throw new NotSupportedException();
        }
    }
    public class AggregateItemsSourceConverterExtension : System.Windows.Markup.MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns a new converter each time the extension is used in XAML.
            return new AggregateItemsSourceConverter();
        }
    }
}
