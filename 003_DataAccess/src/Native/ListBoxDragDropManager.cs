/*
 * Behavior that starts drag-and-drop from a ListBoxEdit when the left button is pressed and the
 * mouse then moves. A button press sets the canDrag flag. The next mouse move hit-tests the
 * pointer, selects the item under it and starts a Move or Copy drag carrying that item's content.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.DataAccess.Native {
    public class ListBoxDragDropManager : Behavior<ListBoxEdit> {
        /// <summary>
        /// Set by a left-button press and cleared by every mouse move, so at most one drag starts
        /// per press.
        /// </summary>
        bool canDrag;

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            canDrag = true;
        }
        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Both conditions must hold. A move with the button held but no fresh press starts
            // nothing, and neither does a press whose button is already released.
            if(e.LeftButton == MouseButtonState.Pressed && canDrag) {
                var itemUnderCursor = FindListBoxItem(e.GetPosition(AssociatedObject));
                // When no item is under the cursor, Do skips both selecting and dragging.
                itemUnderCursor.Do(x => AssociatedObject.SelectedItem = x.Content);
                itemUnderCursor.Do(x => DragDrop.DoDragDrop(AssociatedObject, x.Content, DragDropEffects.Move | DragDropEffects.Copy));
            }
            // Cleared even when no drag started, so after a press over empty space, further moves
            // will not drag until the button is pressed again.
            canDrag = false;
        }

        private System.Windows.Controls.ListBoxItem FindListBoxItem(Point point) {
            // Hit-tests in the list's own coordinates and walks up from the visual hit to its
            // containing ListBoxItem. Returns null when nothing is hit.
            var pointHitTestResult = System.Windows.Media.VisualTreeHelper.HitTest(AssociatedObject, point);
            if(pointHitTestResult == null)
                return null;
            return LayoutHelper.FindParentObject<System.Windows.Controls.ListBoxItem>(pointHitTestResult.VisualHit);
        }
    }
}
