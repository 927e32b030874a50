/*
 * Abstract routed event data for diagram item drags; GetPosition reads the live mouse position
 * relative to an element rather than any stored point.
 */
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Xpf.Diagram.Native {
    abstract class DiagramItemDragEventArgs : RoutedEventArgs {
        public DiagramItemDragEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source) {
        }
        public Point GetPosition(IInputElement relativeTo) { 
            return Mouse.GetPosition(relativeTo);
        }
    }
}
