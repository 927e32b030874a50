/*
 * Gives a FrameworkElement hand cursors for preview panning: HandPreview on mouse enter and on
 * left button release, and HandDragPreview while the left button is pressed. Handlers are added in
 * OnAttached and removed in OnDetaching, and the behavior is set to work in design mode too.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity.Internal;

namespace DevExpress.Xpf.Diagram.Native {
	public class PreviewCursorBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<FrameworkElement> {
		public PreviewCursorBehavior() {
			InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
		}
		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.MouseEnter += OnMouseEnter;
			// Preview (tunneling) events reach this element before its children handle the button.
			AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
			AssociatedObject.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
		}
		protected override void OnDetaching() {
			base.OnDetaching();
			AssociatedObject.MouseEnter -= OnMouseEnter;
			AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
			AssociatedObject.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
		}
		void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			AssociatedObject.Cursor = DiagramCursors.HandPreview;
		}
		void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			AssociatedObject.Cursor = DiagramCursors.HandDragPreview;
		}
		void OnMouseEnter(object sender, MouseEventArgs e) {
			AssociatedObject.Cursor = DiagramCursors.HandPreview;
		}
	}
}
