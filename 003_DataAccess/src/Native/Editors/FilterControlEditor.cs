/*
 * A filter editor that lets the user choose a query parameter as the right-hand operand of a
 * criterion. Setting ExistingParameters rebuilds QueryParametersColumn: one entry per parameter,
 * followed by two trailing command entries. Clicking a parameter entry wraps that parameter as an
 * Expression-typed query parameter. The add entry opens a dialog that defines a new query
 * parameter. The external entry creates a parameter through ParameterService. Every path ends in
 * AddQueryParameter, which registers a filter parameter with FilterPresenter, inserts a column
 * entry ahead of the command entries, and points the current node's operand at that parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.DataAccess.Native.Filtering;
using DevExpress.Xpf.Editors.Filtering;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils;
using DevExpress.XtraEditors.Filtering;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Data.Filtering.Helpers;
using Expression = DevExpress.DataAccess.Expression;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class FilterControlEditor : FilterControlEditorEx {
        public static readonly DependencyProperty ExistingParametersProperty;
        public static readonly DependencyProperty FilterPresenterProperty;
        public static readonly DependencyProperty PropertiesProperty;
        /// <summary>
        /// Assigned by the static constructor's service-template registration.
        /// DoWithReportParameterEditor and DoWithQueryParameterEditor call these accessors with an
        /// action to run on an IDialogService.
        /// </summary>
        static readonly Action<FilterControlEditor, Action<IDialogService>> reportParameterEditorAccessor;
        static readonly Action<FilterControlEditor, Action<IDialogService>> queryParameterEditorAccessor;

        public static readonly DependencyProperty ReportParameterEditorTemplateProperty;
        public static readonly DependencyProperty QueryParameterEditorTemplateProperty;
        static readonly DependencyPropertyKey QueryParametersColumnPropertyKey;
        public static readonly DependencyProperty QueryParametersColumnProperty;

        /// <summary>
        /// Builds default names for new query parameters from a localized prefix, starting at 1. It
        /// uses QueryParameterNameExists to skip names that are already taken.
        /// </summary>
        readonly PrefixNameGenerator nameGenerator;

        readonly ICommand createExternalParameterCommand;
        readonly ICommand createQueryParameterCommand;
        readonly ICommand reportParameterClickCommand;

        /// <summary>
        /// The registrations are nested. The inner chain registers ExistingParameters (whose change
        /// callback is UpdateParametersColumn), FilterPresenter and Properties. The report template
        /// and then the query template are registered around it, each yielding its accessor,
        /// followed by the read-only column and the style key.
        /// </summary>
        static FilterControlEditor() {
            ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty<FilterControlEditor, IDialogService>(
                ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty<FilterControlEditor, IDialogService>(DependencyPropertyRegistrator<FilterControlEditor>.New()
                    .Register(d => d.ExistingParameters, out ExistingParametersProperty, null, d => d.UpdateParametersColumn())
                    .Register(d => d.FilterPresenter, out FilterPresenterProperty, null)
                    .Register(d => d.Properties, out PropertiesProperty, null),
                    d => d.ReportParameterEditorTemplate, out ReportParameterEditorTemplateProperty, out reportParameterEditorAccessor),
                d => d.QueryParameterEditorTemplate, out QueryParameterEditorTemplateProperty, out queryParameterEditorAccessor)
            .RegisterReadOnly(d => d.QueryParametersColumn, out QueryParametersColumnPropertyKey, out QueryParametersColumnProperty, null)
            .OverrideDefaultStyleKey();
        }

        public FilterControlEditor() {
            // The collection is assigned here so that UpdateParametersColumn and AddQueryParameter
            // always find a collection to clear or insert into.
            QueryParametersColumn = new ObservableCollection<FilterColumnWithCommand>();
            nameGenerator = new PrefixNameGenerator(DataAccessLocalizer.GetString(DataAccessStringId.DefaultQueryParameterName), 1);
            reportParameterClickCommand = DelegateCommandFactory.Create<IParameter>(ReportParameterClick, false);
            createQueryParameterCommand = DelegateCommandFactory.Create(CreateQueryParameter);
            createExternalParameterCommand = DelegateCommandFactory.Create(CreateExternalParameter);
        }

        public override ICommand ReportParameterClickCommand { get { return reportParameterClickCommand; } }
        
        #region Dependency Properties

        public IEnumerable<IParameter> ExistingParameters {
            get { return (IEnumerable<IParameter>)GetValue(ExistingParametersProperty); }
            set { SetValue(ExistingParametersProperty, value); }
        }

        public IFilterPresenter FilterPresenter {
            get { return (IFilterPresenter)GetValue(FilterPresenterProperty); }
            set { SetValue(FilterPresenterProperty, value); }
        }

        public IEnumerable<PropertyInfo> Properties {
            get { return (IEnumerable<PropertyInfo>)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }

        protected void DoWithReportParameterEditor(Action<IDialogService> action) {
            reportParameterEditorAccessor(this, action);
        }

        public DataTemplate ReportParameterEditorTemplate {
            get { return (DataTemplate)GetValue(ReportParameterEditorTemplateProperty); }
            set { SetValue(ReportParameterEditorTemplateProperty, value); }
        }

        protected void DoWithQueryParameterEditor(Action<IDialogService> action) {
            queryParameterEditorAccessor(this, action);
        }

        public DataTemplate QueryParameterEditorTemplate {
            get { return (DataTemplate)GetValue(QueryParameterEditorTemplateProperty); }
            set { SetValue(QueryParameterEditorTemplateProperty, value); }
        }

        public ObservableCollection<FilterColumnWithCommand> QueryParametersColumn {
            get { return (ObservableCollection<FilterColumnWithCommand>)GetValue(QueryParametersColumnProperty); }
            private set { SetValue(QueryParametersColumnPropertyKey, value); }
        }

        #endregion

        /// <summary>
        /// Nothing is rebuilt while ExistingParameters is null. With three parameters, the column
        /// holds five entries, and the last two both run createQueryParameterCommand.
        /// AddQueryParameter's Count - 2 insert therefore places new entries after the third
        /// parameter. When both ParameterService and ParametersColumn exist, a trailing add entry
        /// is also appended to ParametersColumn, and CreateExternalParameter inserts before it
        /// using Count - 1.
        /// </summary>
        protected override void UpdateParametersColumn() {
            base.UpdateParametersColumn();
            if (ExistingParameters == null) return;
            QueryParametersColumn.Clear();
            foreach (IParameter existingParameter in ExistingParameters) {
                QueryParametersColumn.Add(CreateFilterColumnWithCommand(existingParameter.Name, existingParameter, ReportParameterClickCommand));
            }
            QueryParametersColumn.Add(CreateFilterColumnWithCommand(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_AddQueryParameter), null, createQueryParameterCommand));
            QueryParametersColumn.Add(CreateFilterColumnWithCommand(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_BindTo), null, createQueryParameterCommand));
            if (ParameterService != null && ParametersColumn != null)
                ParametersColumn.Add(CreateFilterColumnWithCommand(ParameterService.AddParameterString, null, createExternalParameterCommand));
        }

        /// <summary>
        /// oldValue is ignored. If any entry carries a parameter, the operand becomes the first
        /// such entry's field name; if only the command entries exist, nothing changes.
        /// </summary>
        protected override void ResetParametersOperator(object oldValue) {
            if (QueryParametersColumn != null ) {
                if (QueryParametersColumn.Any(x => x.Parameter != null)) {
                    ResetOperator(new OperandParameter(QueryParametersColumn.First(x => x.Parameter != null).FilterColumn.FieldName));
                }
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. Command entries have a null Parameter and
        /// are skipped.
        /// </summary>
        private bool QueryParameterNameExists(string name) {
            return QueryParametersColumn.Where(x => x.Parameter != null).Any(p => string.Equals(name, p.Parameter.Name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Both the entries built from ExistingParameters and the entries added by
        /// AddQueryParameter are bound to this handler. A null argument does nothing.
        /// </summary>
        private void ReportParameterClick(IParameter reportParameter) {
            if(reportParameter == null)
                return;
            AddQueryParameter(ToExternalQueryParameter(reportParameter));
        }

        /// <summary>
        /// The new parameter takes a generated name and the type of the node's first-operand
        /// property. It is added only when the dialog returns OK. If the accessor never runs the
        /// action, result stays None and nothing is added.
        /// </summary>
        void CreateQueryParameter() {
            QueryParameter newQueryParameter = new QueryParameter(nameGenerator.GenerateName(QueryParameterNameExists), GetFirstOperandPropertyType(), null);
            QueryParameterViewModel viewModel = new QueryParameterViewModel(newQueryParameter);
            MessageResult result = MessageResult.None;
            DoWithQueryParameterEditor(dialog => {
                result = dialog.ShowDialog(MessageButton.OKCancel, DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_CreateQueryParameter), viewModel);
            });
            if (result == MessageResult.OK)
                AddQueryParameter(viewModel.QueryParameter);
        }

        /// <summary>
        /// Reached only through the entry that UpdateParametersColumn appends when ParameterService
        /// is set. On OK, the parameter is registered with the service, added as a wrapped query
        /// parameter, and listed in ParametersColumn ahead of the trailing add entry.
        /// </summary>
        void CreateExternalParameter() {
            IParameter newParameter = ParameterService.CreateParameter(GetFirstOperandPropertyType());
            ParameterEditorViewModel viewModel = new ParameterEditorViewModel(ParameterService, newParameter);
            MessageResult result = MessageResult.None;
            DoWithReportParameterEditor(dialog => { result = dialog.ShowDialog(MessageButton.OKCancel, @"Parameter Editor", viewModel); });
            if (result != MessageResult.OK) return;
            ParameterService.AddParameter(newParameter);
            AddQueryParameter(ToExternalQueryParameter(newParameter));
            ParametersColumn.Insert(ParametersColumn.Count - 1, CreateFilterColumnWithCommand(newParameter.Name, newParameter, reportParameterClickCommand));
            ResetOperator(new OperandParameter(newParameter.Name));
        }

        /// <summary>
        /// For example, a parameter named Region of type string becomes a query parameter named
        /// Region of type Expression. Its expression text is [Parameters.Region] and its result
        /// type is string.
        /// </summary>
        static IParameter ToExternalQueryParameter(IParameter parameter) {
            Expression exp = new Expression(string.Format("[Parameters.{0}]", parameter.Name), parameter.Type);
            return new QueryParameter(parameter.Name, typeof(Expression), exp);
        }

        /// <summary>
        /// A name that is already present is neither re-registered nor re-inserted, but the operand
        /// still switches to it. Count - 2 keeps the two command entries last. If the column held
        /// fewer than two entries, Insert would throw ArgumentOutOfRangeException.
        /// </summary>
        void AddQueryParameter(IParameter queryParameter) {
            if (!QueryParameterNameExists(queryParameter.Name)) {
                IParameter filterParameter = FilterPresenter.CreateParameter(queryParameter.Name, queryParameter.Type);
                filterParameter.Value = queryParameter.Value;
                QueryParametersColumn.Insert(QueryParametersColumn.Count - 2, CreateFilterColumnWithCommand(queryParameter.Name, queryParameter, ReportParameterClickCommand));
            }
            ResetOperator(new OperandParameter(queryParameter.Name));
        }

        Type GetFirstOperandPropertyType() {
            // First throws if no property matches the node's first-operand name.
            return Properties.First(x => x.Name == Node.FirstOperand.PropertyName).Type;
        }

        /// <summary>
        /// Holds the same QueryParameter instance that CreateQueryParameter reads back after the
        /// dialog, so any changes the dialog makes to it are what gets added.
        /// </summary>
        private class QueryParameterViewModel : ImmutableObject {
            readonly QueryParameter queryParameter;
            public QueryParameterViewModel(QueryParameter queryParameter) {
                this.queryParameter = queryParameter;
            }
            public QueryParameter QueryParameter {
                get { return queryParameter; }
            }
        }
    }
}
