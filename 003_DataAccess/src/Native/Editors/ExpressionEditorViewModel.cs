/*
 * Carries the expression text and the context, parameter service and legacy-editor flag that an
 * expression editor dialog needs. Instances come from Create, which uses ViewModelSource so the
 * virtual ExpressionString gets generated change notification. The applier connects to an editor
 * control and, when applied, runs that control's own save step.
 */
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;
using DevExpress.Xpf.ExpressionEditor;
using System.Linq.Expressions;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [POCOViewModel]
    public class ExpressionEditorViewModel {
        readonly ExpressionEditorContext expressionEditorContext;
        readonly IParameterService parameterService;
        readonly bool useLegacyExpressionEditor;
        readonly IEditorApplier<ExpressionEditorControl> expressionEditorApplier;

        public static ExpressionEditorViewModel Create(string expressionString, ExpressionEditorContext expressionEditorContext, IParameterService parameterService, bool useLegacyExpressionEditor) {
            return ViewModelSource.Create(() => new ExpressionEditorViewModel(expressionString, expressionEditorContext, parameterService, useLegacyExpressionEditor));
        }

        /// <summary>
        /// Protected so callers go through Create, where ViewModelSource builds the generated
        /// subclass that calls it.
        /// </summary>
        protected ExpressionEditorViewModel(string expressionString, ExpressionEditorContext expressionEditorContext, IParameterService parameterService, bool useLegacyExpressionEditor) {
            ExpressionString = expressionString;
            this.expressionEditorContext = expressionEditorContext;
            this.parameterService = parameterService;
            this.useLegacyExpressionEditor = useLegacyExpressionEditor;
            // Applying runs SaveCommand with a null parameter on whichever control the applier was
            // connected to.
            this.expressionEditorApplier = new EditorApplier<ExpressionEditorControl>(x => x.SaveCommand.Execute(null));
        }

        /// <summary>
        /// Virtual so the generated POCO subclass can raise PropertyChanged when it is set.
        /// </summary>
        public virtual string ExpressionString { get; set; }

        public ExpressionEditorContext ExpressionEditorContext {
            get { return expressionEditorContext; }
        }

        public IParameterService ParameterService {
            get { return parameterService; }
        }

        public bool UseLegacyExpressionEditor {
            get { return useLegacyExpressionEditor; }
        }

        public IEditorApplier<ExpressionEditorControl> ExpressionEditorApplier {
            get { return expressionEditorApplier; }
        }
    }
}
