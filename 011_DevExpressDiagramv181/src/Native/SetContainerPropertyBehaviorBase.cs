/*
 * Base for behaviors that show a container property of the diagram selection on a control. The
 * Diagram callback moves the SelectionChanged subscription from the old diagram to the new one;
 * each selection change, and attaching, calls OnSelectionChanged. That computes whether any
 * selected item is a container and which container GetFirstItemIfAllValuesEqual returns for the
 * subclass's Comparer, then passes both to SelectionChangedCore.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Internal;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public abstract class SetContainerPropertyBehaviorBase<T> : Behavior<T> where T : DependencyObject {
        public static readonly DependencyProperty DiagramProperty;

        /// <summary>
        /// Receives whether any selected item is a container and the container picked with
        /// Comparer; the container can be null.
        /// </summary>
        protected abstract void SelectionChangedCore(bool isEnabled, IDiagramContainer container);
        /// <summary>
        /// Decides when two containers count as equal for the selection; SetShowHeaderStateBehavior
        /// compares ShowHeader.
        /// </summary>
        protected abstract Func<IDiagramContainer, IDiagramContainer, bool> Comparer { get; }

        static SetContainerPropertyBehaviorBase() {
            var registrator = DependencyPropertyRegistrator<SetContainerPropertyBehaviorBase<T>>.New()
                .Register((SetContainerPropertyBehaviorBase<T> x) => x.Diagram, out DiagramProperty, (DiagramControl)null, (SetContainerPropertyBehaviorBase<T> s, DependencyPropertyChangedEventArgs e) => s.OnDiagramChanged((DiagramControl)e.OldValue));
        }

        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        public SetContainerPropertyBehaviorBase() {
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }

        protected override void OnDetaching() {
            base.OnDetaching();
        }

        protected override void OnAttached() {
            base.OnAttached();
            // Catches up when Diagram was set before attach, since selection changes before then
            // return early.
            OnSelectionChanged();
        }
        
        void OnDiagramChanged(DiagramControl oldValue) {
            if (oldValue != null) {
                oldValue.SelectionChanged -= Diagram_SelectionChanged;
            }

            // Setting Diagram after attach only subscribes; the control is not refreshed until the
            // next selection change.
            if (Diagram != null) {
                Diagram.SelectionChanged += Diagram_SelectionChanged;
            }
        }

        void Diagram_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e) {
            OnSelectionChanged();
        }

        void OnSelectionChanged() {
            // Both the control and the diagram are required; without either the control keeps its
            // last state.
            if (AssociatedObject == null || Diagram == null)
                return;
            var isEnabled = Diagram.SelectedItems.Any(x => x is IDiagramContainer);
            var container = Diagram.GetFirstItemIfAllValuesEqual<IDiagramContainer>(Comparer);
            SelectionChangedCore(isEnabled, container);
        }
    }
}
