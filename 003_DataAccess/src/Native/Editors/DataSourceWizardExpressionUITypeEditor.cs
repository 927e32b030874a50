/*
 * Control with a two-way EditValue string and a parameter service. It gives its template a
 * read-only factory that builds query-parameter expression editor logic for a given editor. The
 * factory reads EditValue and ParameterService.Parameters each time it is invoked, not when it is
 * created, so the logic always sees the latest bound values.
 */
using System;
using System.Windows;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class DataSourceWizardExpressionUITypeEditor : System.Windows.Controls.Control {
        static DataSourceWizardExpressionUITypeEditor() {
            // EditValue binds two-way by default, so edits flow back to the source without each
            // binding having to ask for it.
            DependencyPropertyRegistrator<DataSourceWizardExpressionUITypeEditor>.New()
                .Register(d => d.EditValue, out EditValueProperty, null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .RegisterReadOnly(d => d.EditorLogicFunc, out EditorLogicFuncPropertyKey,
                    out EditorLogicFuncProperty, null)
                .Register(d => d.ParameterService, out ParameterServiceProperty, null)
                .OverrideDefaultStyleKey();
        }

        /// <summary>
        /// The factory is set once per instance through the private key, so outside code can read
        /// it but not replace it.
        /// </summary>
        public DataSourceWizardExpressionUITypeEditor() {
            EditorLogicFunc =
                editor => new QueryParameterExpressionEditorLogic(editor, EditValue, ParameterService.Parameters);
        }

        static readonly DependencyPropertyKey EditorLogicFuncPropertyKey;

        public static readonly DependencyProperty EditorLogicFuncProperty;

        public static readonly DependencyProperty EditValueProperty;

        public static readonly DependencyProperty ParameterServiceProperty;

        public Func<IExpressionEditor, ExpressionEditorLogic> EditorLogicFunc {
            get { return (Func<IExpressionEditor, ExpressionEditorLogic>)GetValue(EditorLogicFuncProperty); }
            private set { SetValue(EditorLogicFuncPropertyKey, value); }
        }

        public string EditValue {
            get { return (string) GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public IParameterService ParameterService {
            get { return (IParameterService) GetValue(ParameterServiceProperty); }
            set { SetValue(ParameterServiceProperty, value); }
        }
    }
}
