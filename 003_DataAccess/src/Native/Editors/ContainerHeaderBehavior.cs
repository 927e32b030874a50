/*
 * Keeps a diagram container in step with a header element it is attached to. On every size change
 * of the header, it copies its Padding onto the bound Container. When AllowAutoMinWidth is true,
 * it also sets the container's MinWidth to the header's measured width. The SizeChanged handler is
 * added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ContainerHeaderBehavior : Behavior<FrameworkElement> {
        public static readonly DependencyProperty PaddingProperty;
        public static readonly DependencyProperty ContainerProperty;
        public static readonly DependencyProperty AllowAutoMinWidthProperty;

        static ContainerHeaderBehavior() {
            // Defaults are zero padding, no container and AllowAutoMinWidth on.
            var dependencyPropertyRegistrator = DependencyPropertyRegistrator<ContainerHeaderBehavior>.New()
                .Register(d => d.Padding, out PaddingProperty, new Thickness())
                .Register(d => d.Container, out ContainerProperty, null)
                .Register(d => d.AllowAutoMinWidth, out AllowAutoMinWidthProperty, true);
        }

        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public DiagramContainer Container {
            get { return (DiagramContainer)GetValue(ContainerProperty); }
            set { SetValue(ContainerProperty, value); }
        }

        public bool AllowAutoMinWidth {
            get { return (bool)GetValue(AllowAutoMinWidthProperty); }
            set { SetValue(AllowAutoMinWidthProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.SizeChanged += OnAssociatedObjectSizeChanged;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.SizeChanged -= OnAssociatedObjectSizeChanged;
        }
        /// <summary>
        /// Padding reaches the container only from this handler, so changing Padding alone has no
        /// effect until the header's size changes again.
        /// </summary>
        private void OnAssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e) {
            if(Container == null)
                return;
            Container.Padding = Padding;
            // DesiredSize is the header's last measured size, so the container is not laid out
            // narrower than its header.
            if(AllowAutoMinWidth)
                Container.MinWidth = AssociatedObject.DesiredSize.Width;
        }
    }

}
