/*
 * A behavior that, once attached to an expression editor control, connects the bound applier to
 * that control so the applier can later act on it.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;
using DevExpress.Xpf.ExpressionEditor;
using System.Linq.Expressions;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ExpressionStringApplier : Behavior<ExpressionEditorControl> {
        public static readonly System.Windows.DependencyProperty ApplierProperty;

        static ExpressionStringApplier() {
            DependencyPropertyRegistrator<ExpressionStringApplier>.New()
                .Register(d => d.Applier, out ApplierProperty, (IEditorApplier<ExpressionEditorControl>)null);
        }

        public IEditorApplier<ExpressionEditorControl> Applier {
            get { return (IEditorApplier<ExpressionEditorControl>)GetValue(ApplierProperty); }
            set { SetValue(ApplierProperty, value); }
        }

        /// <summary>
        /// Connection happens only at attach time. If Applier is null then, nothing is connected,
        /// and no property-change callback is registered to connect a value set later.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            if(Applier == null) {
                return;
            }
            AssociatedObject.Do(x => Applier.Connect(x));
        }
    }
}
