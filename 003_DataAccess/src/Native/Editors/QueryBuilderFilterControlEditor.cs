/*
 * Filter control editor for a query builder that keeps a column of query parameters next to the
 * inherited parameters column. Setting FiltersView rebuilds that column from
 * FiltersView.ExistingParameters, followed by two trailing command entries. The commands do one of
 * three things: create a query parameter through a dialog, create a report parameter through the
 * parameter service, or take a clicked report parameter. The last two wrap the report parameter as
 * an expression query parameter. Every path ends in AddQueryParameter, which registers the
 * parameter with the view's presenter once per name and makes it the operand of the current
 * operator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils;
using DevExpress.XtraEditors.Filtering;
using Expression = DevExpress.DataAccess.Expression;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderFilterControlEditor : FilterControlEditorEx {
        static QueryBuilderFilterControlEditor() {
            // The nested calls register the two dialog template properties and return accessors
            // that run an action against the dialog service built from each template. The
            // FiltersView callback rebuilds the columns only when the new value is non-null.
            ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty(
                ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty(
                    DependencyPropertyRegistrator<QueryBuilderFilterControlEditor>.New(),
                    d => d.ReportParameterEditorTemplate, out ReportParameterEditorTemplateProperty,
                    out reportParameterEditorAccessor),
                d => d.QueryParameterEditorTemplate, out QueryParameterEditorTemplateProperty, out queryParameterEditorAccessor)
                .RegisterReadOnly(d => d.QueryParametersColumn, out QueryParametersColumnPropertyKey,
                    out QueryParametersColumnProperty, null)
                .Register(d => d.FiltersView, out FiltersViewProperty, null,
                    d => d.FiltersView.Do(x => d.UpdateParametersColumn()))
                .OverrideDefaultStyleKey();
        }


        protected void DoWithReportParameterEditor(Action<IDialogService> action) {
            reportParameterEditorAccessor(this, action);
        }

        protected void DoWithQueryParameterEditor(Action<IDialogService> action) {
            queryParameterEditorAccessor(this, action);
        }

        readonly Predicate<string> queryParameterNameExists;
        readonly PrefixNameGenerator nameGenerator;
        readonly ICommand createExternalParameterCommand;
        readonly ICommand createQueryParameterCommand;
        readonly ICommand reportParameterClickCommand;
        static readonly Action<QueryBuilderFilterControlEditor, Action<IDialogService>> reportParameterEditorAccessor;
        static readonly Action<QueryBuilderFilterControlEditor, Action<IDialogService>> queryParameterEditorAccessor;
        public static readonly DependencyProperty FiltersViewProperty;
        public static readonly DependencyProperty ReportParameterEditorTemplateProperty;
        public static readonly DependencyProperty QueryParameterEditorTemplateProperty;
        static readonly DependencyPropertyKey QueryParametersColumnPropertyKey;
        public static readonly DependencyProperty QueryParametersColumnProperty;

        public QueryBuilderFilterControlEditor() {
            // The name check is ordinal and case-sensitive, and it skips command entries, whose
            // Parameter is null. It reads QueryParametersColumn at call time, so
            // UpdateParametersColumn must already have run.
            queryParameterNameExists = s =>
                QueryParametersColumn
                    .Where(x => x.Parameter != null)
                    .Any(p => string.Equals(s, p.Parameter.Name, StringComparison.Ordinal));
            // New query parameter names come from this generator, which is given
            // queryParameterNameExists so it can test candidate names against the current column.
            nameGenerator = new PrefixNameGenerator(DataAccessLocalizer.GetString(DataAccessStringId.QueryFilter_ParameterPrefix), 1);
            // Clicking an existing report parameter wraps it as an expression query parameter; a
            // null clicked parameter is ignored.
            reportParameterClickCommand =
                DelegateCommandFactory.Create<IParameter>(parameter =>
                    parameter.Do(x => AddQueryParameter(ToExternalQueryParameter(parameter))), false);
            createQueryParameterCommand =
                DelegateCommandFactory.Create(() => {
                    // The new parameter takes the type of the property on the left of the current
                    // condition and has no value. It is added only if the dialog returns OK.
                    var queryParameter = new QueryParameter(nameGenerator.GenerateName(queryParameterNameExists),
                        GetFirstOperandPropertyType(), null);
                    var queryParameterViewModel = new QueryParameterViewModel(queryParameter);
                    MessageResult result = MessageResult.None;
                    // The lambda captures result, so if no dialog runs it stays None and the new
                    // parameter is discarded.
                    DoWithQueryParameterEditor(dialog => result = dialog
                        .ShowDialog(MessageButton.OKCancel,
                            DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_CreateQueryParameter),
                            queryParameterViewModel));
                    if (result == MessageResult.OK)
                        AddQueryParameter(queryParameterViewModel.QueryParameter);
                });
            createExternalParameterCommand =
                DelegateCommandFactory.Create(() => {
                    // AddParameter is called only after OK, so cancelling leaves the service's
                    // parameter list as it was.
                    var newParameter = ParameterService.CreateParameter(GetFirstOperandPropertyType());
                    var viewModel = new ParameterEditorViewModel(ParameterService, newParameter);
                    MessageResult result = MessageResult.None;
                    DoWithReportParameterEditor(dialog => result =
                        dialog.ShowDialog(MessageButton.OKCancel, "Parameter Editor", viewModel));
                    if (result != MessageResult.OK)
                        return;
                    ParameterService.AddParameter(newParameter);
                    AddQueryParameter(ToExternalQueryParameter(newParameter));
                    // Inserting at Count - 1 keeps the add-parameter command entry, appended last
                    // by UpdateParametersColumn, at the end of ParametersColumn.
                    ParametersColumn.Insert(ParametersColumn.Count - 1,
                        CreateFilterColumnWithCommand(newParameter.Name, newParameter, reportParameterClickCommand));
                    ResetOperator(new OperandParameter(newParameter.Name));
                });
        }

        public override ICommand ReportParameterClickCommand => reportParameterClickCommand;

        public DataTemplate ReportParameterEditorTemplate {
            get { return (DataTemplate) GetValue(ReportParameterEditorTemplateProperty); }
            set { SetValue(ReportParameterEditorTemplateProperty, value); }
        }

        public DataTemplate QueryParameterEditorTemplate {
            get { return (DataTemplate) GetValue(QueryParameterEditorTemplateProperty); }
            set { SetValue(QueryParameterEditorTemplateProperty, value); }
        }

        public FiltersView FiltersView {
            get { return (FiltersView) GetValue(FiltersViewProperty); }
            set { SetValue(FiltersViewProperty, value); }
        }

        public ObservableCollection<FilterColumnWithCommand> QueryParametersColumn {
            get { return (ObservableCollection<FilterColumnWithCommand>) GetValue(QueryParametersColumnProperty); }
            private set { SetValue(QueryParametersColumnPropertyKey, value); }
        }

        /// <summary>
        /// Rebuild order matters: a fresh collection replaces the old one, existing parameters come
        /// first, and the two command entries follow. AddQueryParameter relies on this layout when
        /// it inserts at Count - 2.
        /// </summary>
        protected override void UpdateParametersColumn() {
            if (FiltersView == null) return;
            base.UpdateParametersColumn();
            SetValue(QueryParametersColumnPropertyKey, new ObservableCollection<FilterColumnWithCommand>());
            foreach (var parameter in FiltersView.ExistingParameters)
                QueryParametersColumn.Add(CreateFilterColumnWithCommand(parameter.Name, parameter, ReportParameterClickCommand));
            QueryParametersColumn.Add(CreateFilterColumnWithCommand(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_AddQueryParameter), null, createQueryParameterCommand));
            QueryParametersColumn.Add(CreateFilterColumnWithCommand(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_BindTo), null, createQueryParameterCommand));
            // The add-report-parameter entry is appended only when both a parameter service and
            // the inherited column exist.
            if (ParameterService != null && ParametersColumn != null)
                ParametersColumn.Add(CreateFilterColumnWithCommand(ParameterService.AddParameterString, null,
                    createExternalParameterCommand));
        }

        /// <summary>
        /// Uses the first real query parameter in column order as the operand and ignores oldValue.
        /// If there is no such parameter, the operator is left unchanged.
        /// </summary>
        protected override void ResetParametersOperator(object oldValue) {
            if (QueryParametersColumn != null)
                if (QueryParametersColumn.Any(x => x.Parameter != null))
                    ResetOperator(new OperandParameter(
                        QueryParametersColumn.First(x => x.Parameter != null).FilterColumn.FieldName));
        }

        static IParameter ToExternalQueryParameter(IParameter parameter) {
            // For a report parameter named Region of type int, this yields a query parameter
            // Region of type Expression whose value is [Parameters.Region] typed int.
            var expression = new Expression(string.Format("[Parameters.{0}]", parameter.Name), parameter.Type);
            return new QueryParameter(parameter.Name, typeof(Expression), expression);
        }

        void AddQueryParameter(IParameter queryParameter) {
            // A name already in the column is not created again, but the operator is still pointed
            // at it.
            if (!queryParameterNameExists(queryParameter.Name)) {
                // The presenter creates the view's parameter, which is then looked up by name in
                // ExistingParameters so the query parameter's value can be copied onto it. First
                // throws if no parameter of that name is found.
                var newParameter = FiltersView.Presenter.CreateParameter(queryParameter.Name, queryParameter.Type);
                var insertedParameter =
                    FiltersView.ExistingParameters.First(p => p.Name == newParameter.Name);
                insertedParameter.Value = queryParameter.Value;
                // Count - 2 places the new entry just before the two trailing command entries.
                QueryParametersColumn.Insert(QueryParametersColumn.Count - 2,
                    CreateFilterColumnWithCommand(queryParameter.Name, queryParameter, ReportParameterClickCommand));
            }
            ResetOperator(new OperandParameter(queryParameter.Name));
        }

        Type GetFirstOperandPropertyType() {
            // Looks up the current node's first operand by name in
            // FiltersView.AdditionalProperties. It throws if the name is absent, so the
            // condition's left operand must be known to the view.
            return FiltersView.AdditionalProperties.First(x => x.Name == Node.FirstOperand.PropertyName).Type;
        }

        /// <summary>
        /// Serves as the dialog's view model; after OK, the command reads QueryParameter back from
        /// it.
        /// </summary>
        class QueryParameterViewModel : ImmutableObject {
            readonly QueryParameter queryParameter;

            public QueryParameterViewModel(QueryParameter queryParameter) {
                this.queryParameter = queryParameter;
            }

            public QueryParameter QueryParameter {
                get { return queryParameter; }
            }
        }
    }

    /// <summary>
    /// Dialog model for a new report parameter. ReportParameters is a list copy of the service's
    /// parameters taken at construction, so later additions to the service do not appear in it.
    /// </summary>
    public class ParameterEditorViewModel : ImmutableObject {
        public ParameterEditorViewModel(IParameterService parameterService, IParameter parameter) {
            ParameterType = parameter.Type;
            ParameterService = parameterService;
            ReportParameters = parameterService.Parameters.ToList();
            Parameter = parameter;
        }

        public IParameter Parameter { get; private set; }
        public Type ParameterType { get; private set; }
        public ICollection<IParameter> ReportParameters { get; private set; }
        public IParameterService ParameterService { get; private set; }
    }
}
