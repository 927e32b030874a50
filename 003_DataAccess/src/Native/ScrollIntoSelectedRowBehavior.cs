/*
 * Behavior that scrolls a TreeListControl's view to the selected row whenever the selection
 * changes to exactly one row.
 */
using System.Linq;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
namespace DevExpress.Xpf.DataAccess.Native {
    public class ScrollIntoSelectedRowBehavior : Behavior<TreeListControl> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }
        void OnSelectionChanged(object sender, TreeListSelectionChangedEventArgs e) {
            var selectedRowHandles = AssociatedObject.GetSelectedRowHandles();
            // With zero or several selected rows nothing scrolls, so a multi-row selection does
            // not move the view.
            if(selectedRowHandles.IsSingle())
                AssociatedObject.View.ScrollIntoView(selectedRowHandles.First());
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }
    }
}
