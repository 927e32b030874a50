/*
 * Edits an expression whose fields and parameters come from the bound Presenter's context, checks
 * it against those names, and reports errors through a message-box service built from a template.
 * GetExpressionEditorLogic creates the nested EditorLogic from Presenter at that moment, and
 * EditorLogic reads the context's columns and parameters in its constructor, so Presenter must be
 * set first. The logic takes its starting text from ExpressionString and writes each validation
 * outcome into IsValidExpression. SaveCommand copies the edited expression back to
 * ExpressionString only when the logic allows closing with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Editors.ExpressionEditor;
using System.Windows;
using DevExpress.Mvvm.Native;
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderExpressionEditor : ExpressionEditorControl {
        public static readonly DependencyProperty PresenterProperty;
        public static readonly DependencyProperty IsValidExpressionProperty;
        public static readonly DependencyProperty ExpressionStringProperty;
        public static readonly DependencyProperty MessageBoxServiceTemplateProperty;
        /// <summary>
        /// Produced by RegisterServiceTemplateProperty together with
        /// MessageBoxServiceTemplateProperty; DoWithMessageBoxService passes this instance and the
        /// action to it.
        /// </summary>
        static readonly Action<QueryBuilderExpressionEditor, Action<IMessageBoxService>> messageBoxServiceAccessor;

        static QueryBuilderExpressionEditor() {
            var dependencyPropertyRegistrator = DependencyPropertyRegistrator<QueryBuilderExpressionEditor>.New();
            // IsValidExpression starts false and ExpressionString starts empty; Presenter is
            // registered without a default.
            dependencyPropertyRegistrator
                .Register(d => d.Presenter, out PresenterProperty)
                .Register(d => d.IsValidExpression, out IsValidExpressionProperty, false)
                .Register(d => d.ExpressionString, out ExpressionStringProperty, string.Empty);
            ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty(
                dependencyPropertyRegistrator, d => d.MessageBoxServiceTemplate, out MessageBoxServiceTemplateProperty, out messageBoxServiceAccessor);
        }

        readonly System.Windows.Input.ICommand saveCommand;

        public System.Windows.Input.ICommand SaveCommand { get { return saveCommand; } }

        public IExpressionEditorPresenter Presenter {
            get { return (IExpressionEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }
        public bool IsValidExpression {
            get { return (bool)GetValue(IsValidExpressionProperty); }
            set { SetValue(IsValidExpressionProperty, value); }
        }
        public string ExpressionString {
            get { return (string)GetValue(ExpressionStringProperty); }
            set { SetValue(ExpressionStringProperty, value); }
        }
        protected void DoWithMessageBoxService(Action<IMessageBoxService> action) {
            messageBoxServiceAccessor(this, action);
        }
        public System.Windows.DataTemplate MessageBoxServiceTemplate {
            get { return (System.Windows.DataTemplate)GetValue(MessageBoxServiceTemplateProperty); }
            set { SetValue(MessageBoxServiceTemplateProperty, value); }
        }

        public QueryBuilderExpressionEditor() {
            saveCommand = DelegateCommandFactory.Create(Save);
        }

        protected override ExpressionEditorLogic GetExpressionEditorLogic() {
            return new EditorLogic(this, null, Presenter);
        }

        /// <summary>
        /// When the logic refuses an OK close, ExpressionString stays unchanged. SetCurrentValue
        /// changes the value without replacing a binding set on the property, so a two-way binding
        /// can carry the saved expression out.
        /// </summary>
        void Save() {
            if(!fEditorLogic.CanCloseWithOKResult())
                return;
            SetCurrentValue(ExpressionStringProperty, fEditorLogic.GetExpression());
        }

        class EditorLogic : ExpressionEditorLogic {
            readonly IExpressionEditorPresenter presenter;
            readonly List<IBoundProperty> properties;
            public EditorLogic(IExpressionEditor editor, object contextInstance, IExpressionEditorPresenter presenter)
                : base(editor, contextInstance) {
                this.presenter = presenter;
                var parameterProperties = presenter.Context.Parameters.Select(x => new BoundPropertyData(x.Name, x.Type));
                // Columns come first and parameters are appended after them. Union drops entries
                // that BoundPropertyData equality treats as the same. ValidateExpressionEx checks
                // names against this list.
                properties = presenter.Context.Columns.Select(c => new BoundPropertyData(c.Name, c.Type)).Union(parameterProperties).ToList<IBoundProperty>();
            }
            new QueryBuilderExpressionEditor Editor { get { return (QueryBuilderExpressionEditor)editor; } }

            protected internal override void FillParametersTable(Dictionary<string, string> itemsTable) {
                // Parameter names get a ? prefix, so a parameter named Id is listed as ?Id; each
                // value is left empty.
                FillItemsTableCore(itemsTable, presenter.Context.Parameters.Select(p => "?" + p.Name));
            }

            protected internal override void FillFieldsTable(Dictionary<string, string> itemsTable) {
                FillItemsTableCore(itemsTable, presenter.Context.Columns.Select(c => c.Name));
            }

            /// <summary>
            /// A null sequence leaves the table as it is. A name already in the table, or one
            /// repeated in the sequence, makes Dictionary.Add throw.
            /// </summary>
            void FillItemsTableCore(Dictionary<string, string> itemsTable, IEnumerable<string> data) {
                if(data == null)
                    return;
                foreach(string item in data)
                    itemsTable.Add(item, string.Empty);
            }

            protected override object[] GetListOfInputTypesObjects() {
                // Five category labels, from functions through parameters, each read from the
                // editor's resources by key.
                return new object[]
                {
                editor.GetResourceString("Functions.Text"),
                editor.GetResourceString("Operators.Text"),
                editor.GetResourceString("Fields.Text"),
                editor.GetResourceString("Constants.Text"),
                editor.GetResourceString("Parameters.Text")
                };
            }

            /// <summary>
            /// The text area is seeded from the control's ExpressionString, since the logic is
            /// built with a null context instance.
            /// </summary>
            protected override string GetExpressionMemoEditText() {
                return Editor.ExpressionString;
            }

            protected override bool ValidateExpression() {
                // The base result is stored through SetCurrentValue and then read back, so
                // bindings on IsValidExpression see every check and the returned value matches the
                // property.
                Editor.SetCurrentValue(IsValidExpressionProperty, base.ValidateExpression());
                return Editor.IsValidExpression;
            }

            protected override void ValidateExpressionEx(string expression) {
                // Null or empty text fails before the validator runs.
                if(string.IsNullOrEmpty(expression))
                    throw new ArgumentException("Expression text cannot be empty.");
                var validator = new ErrorsEvaluatorCriteriaValidator(properties);
                validator.Validate(expression);
                var errors = new List<CriteriaValidatorError>();
                // Errors are copied out by index up to Count. Any that are found are joined one
                // per line into a single ArgumentException message, so two errors give a two-line
                // message.
                for(var i = 0; i < validator.Count; i++) {
                    errors.Add(validator[i]);
                }
                if(errors.Count > 0)
                    throw new ArgumentException(string.Join(Environment.NewLine, errors.Select(x => x.Text)));
            }
            /// <summary>
            /// The exception message is shown under an Errors: heading, in a warning box captioned
            /// Validation with only an OK button.
            /// </summary>
            protected override void ShowError(Exception exception) {
                Editor.DoWithMessageBoxService(dialog => dialog.ShowMessage("Errors:" + Environment.NewLine + exception.Message, "Validation", MessageButton.OK, MessageIcon.Warning));
            }
        }
    }
}
