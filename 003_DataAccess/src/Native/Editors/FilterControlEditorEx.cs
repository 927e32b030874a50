/*
 * Extends the filter control's operand editor so that an operand can be a report parameter, a
 * property or a raw value. A three-state OperandTypeButtonState selects the kind: true, false or
 * null. SetUpEditorData reads the current operator and sets that state while holding a locker, so
 * the change handler sees the lock and leaves the operator alone. A user change to the state runs
 * outside the lock and replaces the operator instead. ParametersColumn is rebuilt from
 * ParameterService on Loaded and whenever the service, the selected parameter or the cascade flag
 * changes. Each entry's command puts that parameter in as the operand.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Filtering;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{

    public class FilterControlEditorEx : DevExpress.Xpf.Editors.Filtering.FilterControlEditor {
        public static readonly DependencyProperty ParameterServiceProperty;
        public static readonly DependencyProperty OperandTypeButtonStateProperty;
        public static readonly DependencyProperty SelectedParameterProperty;
        public static readonly DependencyProperty UseCascadeParametersProperty;
        protected static readonly DependencyPropertyKey ParametersColumnPropertyKey;
        public static readonly DependencyProperty ParametersColumnProperty;
        public static readonly DependencyProperty ParametersColumnTemplateProperty;

        static FilterControlEditorEx() {
            // Changing ParameterService, SelectedParameter or UseCascadeParameters rebuilds the
            // parameter list. A change to OperandTypeButtonState passes the old value on so the
            // parameter branch can pick a fallback.
            DependencyPropertyRegistrator<FilterControlEditorEx>.
                New().
                Register(d => d.ParameterService, out ParameterServiceProperty, default(IParameterService), d => d.UpdateParametersColumn()).
                RegisterReadOnly(d => d.ParametersColumn, out ParametersColumnPropertyKey, out ParametersColumnProperty, (ObservableCollection<FilterColumnWithCommand>)null).
                Register(d => d.ParametersColumnTemplate, out ParametersColumnTemplateProperty, default(DataTemplate)).
                Register(d => d.OperandTypeButtonState, out OperandTypeButtonStateProperty, default(bool?),
                    (d, e) => d.OnOperandTypeButtonStateChanged(e)).
                Register(d => d.SelectedParameter, out SelectedParameterProperty, default(Parameter), d => d.UpdateParametersColumn()).
                Register(d => d.UseCascadeParameters, out UseCascadeParametersProperty, false, d => d.UpdateParametersColumn()).
                OverrideDefaultStyleKey();
        }


        /// <summary>
        /// Shared by SetUpEditorData and OnOperandTypeButtonStateChanged, so that setting the state
        /// from the operator does not feed back into replacing the operator.
        /// </summary>
        readonly Locker locker = new Locker();
        public FilterControlEditorEx() {
            // The list is also rebuilt on Loaded, besides the property callbacks.
            Loaded += (s, e) => UpdateParametersColumn();
            // The parameter is cast to IFilterParameter to get its Name, so a parameter that does
            // not implement that interface throws an InvalidCastException.
            reportParameterClickCommand = DelegateCommandFactory.Create<IParameter>(parameter => ResetOperator(new OperandParameter(((IFilterParameter)parameter).Name)), false);
        }


        readonly ICommand reportParameterClickCommand;
        public virtual ICommand ReportParameterClickCommand { get { return reportParameterClickCommand; } }

        public Parameter SelectedParameter {
            get { return (Parameter)GetValue(SelectedParameterProperty); }
            set { SetValue(SelectedParameterProperty, value); }
        }

        public DataTemplate ParametersColumnTemplate {
            get { return (DataTemplate)GetValue(ParametersColumnTemplateProperty); }
            set { SetValue(ParametersColumnTemplateProperty, value); }
        }

        public bool UseCascadeParameters {
            get { return (bool)GetValue(UseCascadeParametersProperty); }
            set { SetValue(UseCascadeParametersProperty, value); }
        }


        public ObservableCollection<FilterColumnWithCommand> ParametersColumn {
            get { return (ObservableCollection<FilterColumnWithCommand>)GetValue(ParametersColumnProperty); }
            private set { SetValue(ParametersColumnPropertyKey, value); }
        }

        public IParameterService ParameterService {
            get { return (IParameterService)GetValue(ParameterServiceProperty); }
            set { SetValue(ParameterServiceProperty, value); }
        }

        public bool? OperandTypeButtonState {
            get { return (bool?)GetValue(OperandTypeButtonStateProperty); }
            set { SetValue(OperandTypeButtonStateProperty, value); }
        }

        /// <summary>
        /// Overridden with an empty body, so the base class's version does nothing on this editor.
        /// </summary>
        protected override void ResetEditorData(System.Type columnType, object currentValue) {
        }

        /// <summary>
        /// Left empty, so the base type switch is not used; switching goes through
        /// OperandTypeButtonState instead.
        /// </summary>
        protected override void ChangeOperandType() {
        }

        protected override void SetUpEditorData() { 
            // Checks for a parameter first, then for a property; any other operator is cast to
            // OperandValue and its value is shown as raw data.
            locker.DoLockedAction(() => {
                var paramOperand = Operator as OperandParameter;
                if(paramOperand != null) {
                    OperandTypeButtonState = true;
                    ResetData(paramOperand.ParameterName, false);
                    return;
                }
                var propOperand = Operator as OperandProperty;
                if(propOperand != null) { 
                    OperandTypeButtonState = false;
                    ResetData(propOperand.PropertyName, false);
                    return;
                }
                OperandTypeButtonState = null;
                ResetData(((OperandValue)Operator).Value, true);
            });
        }
        /// <summary>
        /// The caption is used as both caption and FieldName, which lets ResetParametersOperator
        /// turn an entry's FieldName back into a parameter name.
        /// </summary>
        protected FilterColumnWithCommand CreateFilterColumnWithCommand(string caption, IParameter parameter, ICommand command) {
            return new FilterColumnWithCommand(new FilterColumn { ColumnCaption = caption, FieldName = caption }, parameter, command);
        }
        protected void ResetOperator(CriteriaOperator newOperator) {
            // A negative Index means no operand slot is selected, so nothing is replaced.
            if(Index < 0) {
                return;
            }
            Node.ResetAdditionalOperand(newOperator, Index);
        }
        /// <summary>
        /// Uses the first listed parameter when there is one. Otherwise it falls back by the
        /// previous state: null (raw value) goes to property mode, and false (property) goes to
        /// raw-value mode. The state set here runs inside the handler's lock, so the nested change
        /// callback is skipped, and the matching reset is called explicitly.
        /// </summary>
        protected virtual void ResetParametersOperator(object oldValue) {
            if(ParametersColumn != null && ParametersColumn.Any()) {
                ResetOperator(new OperandParameter(ParametersColumn.First().FilterColumn.FieldName));
            } else if(oldValue == null) {
                OperandTypeButtonState = false;
                ResetPropertyOperator();
            } else {
                OperandTypeButtonState = null;
                ResetRawValueOperator();
            }
        }
        /// <summary>
        /// Runs only when the lock is free, so a state set by SetUpEditorData, or by the fallback
        /// inside this handler, does not trigger a second reset.
        /// </summary>
        void OnOperandTypeButtonStateChanged(DependencyPropertyChangedEventArgs e) {
            locker.DoLockedActionIfNotLocked(() => {
                switch(OperandTypeButtonState) {
                    case true: ResetParametersOperator(e.OldValue); return;
                    case false: ResetPropertyOperator(); return;
                    default: ResetRawValueOperator(); return;
                }
            });
        }

        protected void ResetRawValueOperator() {
            ResetOperator(new OperandValue(null));
            ResetData(null, true);
            RefreshContent();
        }

        protected void ResetPropertyOperator() {
            // With yields null when FilterColumns is null; an empty or missing column list gives
            // an empty property name.
            var filterColumn = Node.Owner.FilterColumns.With(x => x.FirstOrDefault());

            ResetOperator(new OperandProperty(filterColumn == null ? string.Empty : filterColumn.FieldName));
        }

        /// <summary>
        /// With no ParameterService the previous list is kept. Otherwise a new collection replaces
        /// the old one, so bindings see a property change. In cascade mode TakeWhile stops at
        /// SelectedParameter: parameters A, B and C with B selected list only A. A selected
        /// parameter that is not in the list lets all of them through.
        /// </summary>
        protected virtual void UpdateParametersColumn() {
            if(ParameterService == null) {
                return;
            }
            SetValue(ParametersColumnPropertyKey, new ObservableCollection<FilterColumnWithCommand>());
            var parameters = UseCascadeParameters ? ParameterService.Parameters.TakeWhile(x => x != SelectedParameter) : ParameterService.Parameters;
            foreach(var parameter in parameters) {
                // The same IFilterParameter cast as in the click command applies to every listed
                // parameter.
                ParametersColumn.Add(CreateFilterColumnWithCommand(((IFilterParameter)parameter).Name, parameter, ReportParameterClickCommand));
            }
        }
    }
}
