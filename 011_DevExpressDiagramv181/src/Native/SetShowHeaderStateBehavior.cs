/*
 * Drives a bar check item from the diagram selection: enabled when any selected item is a
 * container, checked only when a container is returned and its ShowHeader is true.
 */
using System;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.UI.Interactivity.Internal;


namespace DevExpress.Xpf.Diagram.Native {
    public class SetShowHeaderStateBehavior : SetContainerPropertyBehaviorBase<BarCheckItem> {
        protected override Func<IDiagramContainer, IDiagramContainer, bool> Comparer {
            // Two containers match only when their ShowHeader values are equal.
            get { return (x, y) => x.ShowHeader == y.ShowHeader; }
        }

        protected override void SelectionChangedCore(bool isEnabled, IDiagramContainer container) {
            AssociatedObject.IsEnabled = isEnabled;
            AssociatedObject.IsChecked = container != null && container.ShowHeader;
        }
    }
}
