/*
 * Shows one Color on a Border as a solid background with a hex ARGB tooltip, and sets IsPopupOpen
 * to true when the border is clicked so that a bound popup can open. Update runs on attach and on
 * every Color change. The click handler is added on attach and removed on detach. IsPopupOpen is
 * only ever set to true here, so closing the popup is left to whatever binds it.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Mvvm.UI.Native;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Internal;

namespace DevExpress.Xpf.Diagram.Native {
    public class BrushViewerBehavior : Behavior<Border> {
        public static readonly DependencyProperty IsPopupOpenProperty;
        public static readonly DependencyProperty ColorProperty;

        static BrushViewerBehavior() {
            var registrator = DependencyPropertyRegistrator<BrushViewerBehavior>.New()
                .Register(x => x.IsPopupOpen, out IsPopupOpenProperty, false)
                .Register(x => x.Color, out ColorProperty, Colors.Transparent, (d, e) => d.Update());
        }

        public bool IsPopupOpen {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        public System.Windows.Media.Color Color {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public BrushViewerBehavior() {
            // Lets the behavior run in the designer as well as at runtime.
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
            Update();
        }
        
        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e) {
            IsPopupOpen = true;
        }

        protected override void OnDetaching() {
            AssociatedObject.MouseDown -= AssociatedObject_MouseDown;
            base.OnDetaching();
        }

        private void Update() {
            // The Color change callback calls this too, so the work goes through Do on
            // AssociatedObject.
            AssociatedObject.Do(x => {
                x.Background = new SolidColorBrush(Color);
                // Each channel becomes two uppercase hex digits in A, R, G, B order, so A=255,
                // R=0, G=128, B=255 gives "#FF0080FF".
                x.ToolTip = string.Format("#{0}{1}{2}{3}", Color.A.ToString("X2"), Color.R.ToString("X2"), Color.G.ToString("X2"), Color.B.ToString("X2"));
            });
        }
    }
}
