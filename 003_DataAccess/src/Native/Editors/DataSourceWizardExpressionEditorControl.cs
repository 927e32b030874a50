/*
 * Expression editor control that keeps its context's parameter list in step with a bound parameter
 * service, and refuses to save an expression whose text is blank. Each change of ParameterService
 * clears the context's parameters and refills them with one ParameterInfo per service parameter.
 */
using System.Linq;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Xpf.ExpressionEditor;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Data.ExpressionEditor;
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.DataAccess.Wizard.Services;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class DataSourceWizardExpressionEditorControl : ExpressionEditorControl {
        static DataSourceWizardExpressionEditorControl() {
            DependencyPropertyRegistrator<DataSourceWizardExpressionEditorControl>.New()
                .Register(d => d.ParameterService, out ParameterServiceProperty, null,
                    d => d.OnParameterServiceChanged());
        }

        public DataSourceWizardExpressionEditorControl() {
            Context = ExpressionEditorContextHelper.GetContext(true, true, false);
        }

        public IParameterService ParameterService {
            get { return (IParameterService) GetValue(ParameterServiceProperty); }
            set { SetValue(ParameterServiceProperty, value); }
        }

        /// <summary>
        /// Saving also needs non-whitespace text, so an empty or spaces-only expression cannot be
        /// saved even when the base check passes.
        /// </summary>
        protected override bool CanSaveExpression() {
            return base.CanSaveExpression() && !string.IsNullOrWhiteSpace(AutoCompleteListViewModel.GetText());
        }

        void OnParameterServiceChanged() {
            // Without a context there is nowhere to copy parameters. Clearing before refilling
            // means a null service leaves the list empty rather than stale.
            if (Context == null) return;
            Context.Parameters.Clear();
            ParameterService.Do(x =>
                Context.Parameters.AddRange(x.Parameters.Select(p => new ParameterInfo(p))));
        }

        public static readonly DependencyProperty ParameterServiceProperty;
    }
}
