/*
 * View model for the join editor. Create builds it through ViewModelSource and seeds the join type
 * and the add and remove permissions from the view. Initialize then fills the items list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [POCOViewModel]
    public class JoinEditorViewModel {
        readonly JoinEditorView view;
        readonly ObservableCollection<JoinEditorItem> itemsSource;

        public static JoinEditorViewModel Create(JoinEditorView view) {
            return ViewModelSource.Create(() => new JoinEditorViewModel(view));
        }

        protected JoinEditorViewModel(JoinEditorView view) {
            this.view = view;
            this.itemsSource = new ObservableCollection<JoinEditorItem>();
            // These values are copied once, so later changes on the view are not picked up. The
            // virtual properties notify when they are set on the view model.
            this.JoinType = view.JoinType;
            this.AllowAddItems = view.AllowAddItems;
            this.AllowRemoveItems = view.AllowRemoveItems;
        }

        public JoinEditorView View {
            get { return view; }
        }

        public ObservableCollection<JoinEditorItem> ItemsSource {
            get { return itemsSource; }
        }

        public virtual JoinType JoinType { get; set; }

        public virtual bool AllowAddItems { get; set; }

        public virtual bool AllowRemoveItems { get; set; }

        /// <summary>
        /// Appends without clearing, so a second call adds its items after the first set.
        /// </summary>
        public void Initialize(IEnumerable<JoinEditorItem> items) {
            foreach(var item in items) {
                this.itemsSource.Add(item);
            }
        }
    }
}
