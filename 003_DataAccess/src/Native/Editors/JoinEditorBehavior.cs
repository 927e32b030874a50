/*
 * Hands the join editor control to its JoinEditorView while attached and clears it on detach, so
 * the view can reach its UI.
 */
using System.Linq.Expressions;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class JoinEditorBehavior : Behavior<JoinEditorControl> {
        public static readonly System.Windows.DependencyProperty ViewProperty;

        static JoinEditorBehavior() {
            DependencyPropertyRegistrator<JoinEditorBehavior>.New()
                .Register(d => d.View, out ViewProperty, (JoinEditorView)null);
        }

        public JoinEditorView View {
            get { return (JoinEditorView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// View must be set before attaching, since it is used without a null check.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            View.EnsureJoinEditorUI(AssociatedObject);
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            View.EnsureJoinEditorUI(null);
        }
    }
}
