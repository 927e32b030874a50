/*
 * Calls AttachToWindow on the diagram when it loads, or at once if it is already loaded. On detach
 * it unsubscribes from Loaded before calling DetachFromWindow, so a later reload does not
 * reattach.
 */
using System.Windows;
using DevExpress.Xpf.Diagram;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;

namespace DevExpress.Xpf.Diagram {
	[TargetType(typeof(DiagramControl))]
	[UniqueBehaviorType]
	public class AttachToWindowBehavior : Behavior<DiagramControl> {
		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.Loaded += Diagram_Loaded;
			// Loaded will not fire again for an already loaded diagram.
			if(AssociatedObject.IsLoaded)
				AssociatedObject.AttachToWindow();
		}
		void Diagram_Loaded(object sender, RoutedEventArgs e) {
			AssociatedObject.AttachToWindow();
		}
		protected override void OnDetaching() {
			AssociatedObject.Loaded -= Diagram_Loaded;
			AssociatedObject.DetachFromWindow();
			base.OnDetaching();
		}
	}
}
