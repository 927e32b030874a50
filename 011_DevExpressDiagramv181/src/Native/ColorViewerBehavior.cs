/*
 * Paints a Border with the color a diagram item property currently has and shows that color as a
 * hex ARGB tooltip; a click sets IsPopupOpen to true. The color comes from ColorEditUnit read
 * through the diagram theme's palette, and falls back to the diagram's default for
 * EditablePropertyName. UpdateColor reruns on attach and whenever ColorEditUnit or Theme changes.
 * Setting Diagram binds Theme to the diagram's own Theme, so a theme switch on the diagram also
 * repaints.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.UI.Native;
using System.Windows.Input;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;

namespace DevExpress.Xpf.Diagram.Native {
    public class ColorViewerBehavior : Behavior<Border> {
        public static readonly DependencyProperty ColorEditUnitProperty;
        public static readonly DependencyProperty DiagramProperty;
        public static readonly DependencyProperty ThemeProperty;
        public static readonly DependencyProperty IsPopupOpenProperty;
        static ColorViewerBehavior() {
            var registrator = DependencyPropertyRegistrator<ColorViewerBehavior>.New()
                .Register((x) => x.ColorEditUnit, out ColorEditUnitProperty, (DiagramItemEditUnit)null, (d, e) => d.UpdateColor())
                .Register(x => x.Diagram, out DiagramProperty, default(DiagramControl), (d, e) => d.OnDiagramChanged())
                .Register(x => x.Theme, out ThemeProperty, default(DiagramTheme), (d, e) => d.UpdateColor())
                .Register(x => x.IsPopupOpen, out IsPopupOpenProperty, false);
        }

        public DiagramItemEditUnit ColorEditUnit {
            get { return (DiagramItemEditUnit)GetValue(ColorEditUnitProperty); }
            set { SetValue(ColorEditUnitProperty, value); }
        }

        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        public DiagramTheme Theme {
            get { return (DiagramTheme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        public bool IsPopupOpen {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        /// <summary>
        /// Plain property with no change callback: setting it does not repaint until the next
        /// attach or ColorEditUnit or Theme change.
        /// </summary>
        public string EditablePropertyName { get; set; }

        public ColorViewerBehavior() {
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
            UpdateColor();
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e) {
            IsPopupOpen = true;
        }

        protected override void OnDetaching() {
            AssociatedObject.MouseDown -= AssociatedObject_MouseDown;
            base.OnDetaching();
        }

        private void UpdateColor() {
            // Both are needed, because the Border is what gets painted and the diagram supplies
            // the palette and the default color; calls made before attach or before Diagram is set
            // do nothing.
            if (AssociatedObject == null || Diagram == null)
                return;
            // The diagram may have no theme; MayBe.With then passes null instead of a palette.
            var drawingColor = DiagramItemStyleHelper.GetColorByEditUnit(ColorEditUnit, EditablePropertyName, MayBe.With(Diagram.Theme, x => x.ColorPalette));
            // When the edit unit yields no color, the default taken from the diagram's brush for
            // the same property is used; the result is converted to a nullable WPF color.
            System.Windows.Media.Color? color = (drawingColor ?? DiagramItemStyleHelper.GetDefaultColorFromBrush(Diagram, EditablePropertyName)).ToPlatformColor();
            if (color.HasValue) {
                AssociatedObject.Background = new System.Windows.Media.SolidColorBrush(color.Value);
                UpdateToolTip();
            }
            else {
                // With no resolvable color the border turns transparent and the tooltip is removed
                // rather than showing a stale value.
                AssociatedObject.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                AssociatedObject.ToolTip = null;
            }
        }

        private void UpdateToolTip() {
            // Reads back the brush UpdateColor just set, so the tooltip matches what is painted;
            // any non-solid brush clears it.
            var brush = AssociatedObject.Background as System.Windows.Media.SolidColorBrush;
            if (brush != null) {
                var color = brush.Color;
                AssociatedObject.ToolTip = string.Format("#{0}{1}{2}{3}", color.A.ToString("X2"), color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2"));
            }
            else {
                AssociatedObject.ToolTip = null;
            }
        }

        private void OnDiagramChanged() {
            // Theme acts as a change trigger: UpdateColor reads Diagram.Theme directly, and this
            // binding makes a theme change on the diagram fire the Theme callback. Clearing first
            // drops the binding to a previous diagram; with no diagram Theme stays unbound.
            BindingOperations.ClearBinding(this, ThemeProperty);
            if (Diagram != null) {
                BindingOperations.SetBinding(this, ThemeProperty, new Binding(DiagramControl.ThemeProperty.Name) { Source = Diagram });
            }
        }

        private void OnThemeChanged(object sender, EventArgs args) {
            UpdateColor();
        }
    }
}
