/*
 * Re-routes diagram connectors when a content item changes size. On each SizeChanged of the item,
 * every connector in its IncomingConnectors recomputes its route, so lines stay attached to the
 * moved edges. The handler is added on attach and removed on detach.
 */
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class IncomingConnectorsRouteUpdater : Behavior<DiagramContentItem> {
        //Methods
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.SizeChanged += OnAssociatedObjectSizeChanged;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.SizeChanged -= OnAssociatedObjectSizeChanged;
        }
        void OnAssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e) {
            foreach(IDiagramConnector item in AssociatedObject.IncomingConnectors) {
                item.UpdateRoute();
            }
        }
    } //IncomingConnectorsRouteUpdater
}
