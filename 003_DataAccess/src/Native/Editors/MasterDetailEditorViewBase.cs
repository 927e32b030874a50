/*
 * Base control for master-detail editors. ViewModel is a dependency property whose change callback
 * runs the virtual OnViewModelChanged, where subclasses set themselves up.
 */
using System.Linq.Expressions;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class MasterDetailEditorViewBase : Control {
        public static readonly System.Windows.DependencyProperty ViewModelProperty;
        static MasterDetailEditorViewBase() {
            DependencyPropertyRegistrator<MasterDetailEditorViewBase>.New()
                .Register(d => d.ViewModel, out ViewModelProperty, (IMasterDetailEditorViewModel)null, d => d.OnViewModelChanged());
        }

        public IMasterDetailEditorViewModel ViewModel {
            get { return (IMasterDetailEditorViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        /// <summary>
        /// Empty here, and runs after each ViewModel change, including a change to null.
        /// </summary>
        protected virtual void OnViewModelChanged() { }
    }
}
