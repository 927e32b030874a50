/*
 * Links a shape gallery to the selected container. Two containers count as matching when their
 * Shape values are equal, and on each selection update the gallery is enabled or disabled and
 * checks the item for the container's shape, or clears its check when no container is given.
 */
using System;
using System.Collections.Generic;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Diagram;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;
using DevExpress.Xpf.Diagram.Native;
using DevExpress.Diagram.Core;
namespace DevExpress.Xpf.Diagram.Native {
    public class SetContainerShapeBehavior : SetContainerPropertyBehaviorBase<Gallery> {
        #region inherited

        protected override Func<IDiagramContainer, IDiagramContainer, bool> Comparer { 
            get {
                return (x, y) => x.Shape == y.Shape;
            } 
        }

        protected override void SelectionChangedCore(bool isEnabled, IDiagramContainer container) {
            AssociatedObject.IsEnabled = isEnabled;
            AssociatedObject.FirstCheckedItem = container == null ? null : container.Shape;
        }
        #endregion
    }
}
