/*
 * Behavior that expands a TreeListView's nodes to a configurable depth, both when it attaches and
 * as nodes are added. A Depth of -1 means expand everything, and the view is expanded again on
 * load and whenever the items source changes. Any other Depth expands nodes whose level is below
 * it, together with all their ancestors. Handlers hooked in OnAttached are unhooked in
 * OnDetaching.
 */
using System.Windows;
using System.Windows.Threading;
using DevExpress.Data.TreeList;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.DataAccess.Native {
    public class ExpandTreeListNodeBehavior : Behavior<TreeListView> {
        /// <summary>
        /// With the default of 1, only nodes at level 0 satisfy the level-below-Depth test.
        /// </summary>
        private const int DefaultDepth = 1;
        public static readonly DependencyProperty DepthProperty;

        static ExpandTreeListNodeBehavior() {
            DependencyPropertyRegistrator<ExpandTreeListNodeBehavior>.New()
                .Register(d => d.Depth, out DepthProperty, DefaultDepth);
        }

        public int Depth {
            get { return (int)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();
            // -1 is the only value treated specially. Other values below zero, such as -2, expand
            // nothing, because no node level is below them.
            if(Depth == -1) {
                AssociatedObject.ExpandAllNodes();
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                AssociatedObject.DataControl.ItemsSourceChanged += OnItemsSourceChanged;
            } else {
                // Expansion is queued on the dispatcher instead of running during attachment.
                Dispatcher.BeginInvoke(new System.Action(() => {
                    // Only the view's Nodes collection is walked here, without recursing into
                    // children.
                    foreach(var childNode in AssociatedObject.Nodes) {
                        if(childNode.Level < Depth)
                            ExpandToNode(childNode);
                    }
                }));
            }
            AssociatedObject.NodeChanged += AssociatedObject_NodeChanged;
        }
        void AssociatedObject_Loaded(object sender, RoutedEventArgs e) {
            AssociatedObject.ExpandAllNodes();
        }
        void OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e) {
            AssociatedObject.ExpandAllNodes();
        }

        protected override void OnDetaching() {
            // Loaded and ItemsSourceChanged were subscribed only when Depth was -1, but they are
            // removed unconditionally.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.DataControl.ItemsSourceChanged -= OnItemsSourceChanged;
            AssociatedObject.NodeChanged -= AssociatedObject_NodeChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Depth is read on each notification, so changing it after attaching affects nodes added
        /// later.
        /// </summary>
        void AssociatedObject_NodeChanged(object sender, TreeListNodeChangedEventArgs e) {
            if(e.ChangeType == NodeChangeType.Add) {
                if(Depth == -1 || e.Node.Level < Depth)
                    ExpandToNode(e.Node);
            }
        }
        /// <summary>
        /// Recurses to the root first, so ancestors are expanded before the node itself. For
        /// example, a level-2 node expands its grandparent, then its parent, then itself.
        /// </summary>
        void ExpandToNode(TreeListNode node) {
            if(node.ParentNode != null)
                ExpandToNode(node.ParentNode);
            node.IsExpanded = true;
        }
    }
}
