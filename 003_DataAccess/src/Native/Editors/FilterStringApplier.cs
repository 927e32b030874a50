/*
 * A behavior that, when attached to a FilterStringEditor, hands that editor to its Applier through
 * Connect.
 */
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class FilterStringApplier : Behavior<FilterStringEditor> {
        public static readonly DependencyProperty ApplierProperty;

        static FilterStringApplier() {
            DependencyPropertyRegistrator<FilterStringApplier>.New()
                .Register(d => d.Applier, out ApplierProperty, null);
        }
        public IEditorApplier<FilterStringEditor> Applier {
            get { return (IEditorApplier<FilterStringEditor>)GetValue(ApplierProperty); }
            set { SetValue(ApplierProperty, value); }
        }

        /// <summary>
        /// Connect runs only at attach time. An Applier assigned after attachment is not connected,
        /// and a null Applier is skipped.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            if(Applier == null) return;
            AssociatedObject.Do(x => Applier.Connect(x));
        }
    }
}
