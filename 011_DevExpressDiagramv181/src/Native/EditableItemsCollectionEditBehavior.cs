/*
 * Two interaction behaviors connect diagram color editing to toolbar controls. The first keeps a
 * split button's BarColor attached property showing the color a stored edit unit resolves to under
 * the diagram's theme palette, and its command writes that edit unit into the diagram's selection
 * tools model. The second sits on ExtendedColorEdit. A color the user applies there becomes an
 * edit unit in EditorColor and is copied to the two-way DiagramColor. The editor's shown value is
 * then recomputed from DiagramColor, and its LastAppliedColor is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Diagram.Native {
    public class BarColorEditBehavior : Mvvm.UI.Interactivity.Behavior<BarSplitButtonItem> {
        /// <summary>
        /// UpdateBarColor sets this on the associated split button item. It stays Transparent until
        /// then, and also when the edit unit converts to no color.
        /// </summary>
        public static readonly DependencyProperty BarColorProperty =
            DependencyProperty.RegisterAttached("BarColor", typeof(Color), typeof(BarColorEditBehavior), new PropertyMetadata(Colors.Transparent));
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register(
                "Diagram",
                typeof(DiagramControl),
                typeof(BarColorEditBehavior),
                new PropertyMetadata(null, (d, e) => ((BarColorEditBehavior)d).OnDiagramChanged())
            );
        public static readonly DependencyProperty ColorEditUnitProperty =
            DependencyProperty.Register(
                "ColorEditUnit",
                typeof(DiagramItemEditUnit),
                typeof(BarColorEditBehavior),
                new PropertyMetadata(null, (d, e) => ((BarColorEditBehavior)d).UpdateBarColor())
            );
        /// <summary>
        /// OnDiagramChanged binds this to the diagram's Theme, so a theme switch recolors the
        /// swatch through UpdateBarColor.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register(
                "Theme",
                typeof(DiagramTheme),
                typeof(BarColorEditBehavior),
                new PropertyMetadata(null, (d, e) => ((BarColorEditBehavior)d).UpdateBarColor())
            );
        public static Color GetBarColor(DependencyObject obj) {
            return (Color)obj.GetValue(BarColorProperty);
        }
        public static void SetBarColor(DependencyObject obj, Color value) {
            obj.SetValue(BarColorProperty, value);
        }
        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }
        public DiagramItemEditUnit ColorEditUnit {
            get { return (DiagramItemEditUnit)GetValue(ColorEditUnitProperty); }
            set { SetValue(ColorEditUnitProperty, value); }
        }
        public DiagramTheme Theme {
            get { return (DiagramTheme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }
        /// <summary>
        /// This is a plain CLR property, so it cannot be a binding target, and changing it does not
        /// refresh the bar color. It keys both the selection tools entry written by the command and
        /// the color lookup.
        /// </summary>
        public string EditablePropertyName { get; set; }

        public BarColorEditBehavior() {
            Mvvm.UI.Interactivity.Internal.InteractionHelper.SetBehaviorInDesignMode(this, Mvvm.UI.Interactivity.Internal.InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }
        protected override void OnAttached() {
            base.OnAttached();
            // Clicking the button reapplies the stored edit unit. UpdateBarColor runs here because
            // property callbacks that fired before attachment returned early.
            AssociatedObject.Command = new DelegateCommand(ApplyLastSelectedColor);
            UpdateBarColor();
        }
        void ApplyLastSelectedColor() {
            // Writes ColorEditUnit into the selection tools model through its indexer, keyed by
            // EditablePropertyName.
            Diagram.Do(d =>
                d.SelectionToolsModel.Do(s => s[EditablePropertyName] = ColorEditUnit)
            );
        }
        protected override void OnDetaching() {
            AssociatedObject.Command = null;
            base.OnDetaching();
        }
        void UpdateBarColor() {
            if(AssociatedObject == null || Diagram == null) return;
            var color = DiagramItemStyleHelper.GetColorByEditUnit(ColorEditUnit, EditablePropertyName, Diagram.Theme.With(x => x.ColorPalette));
            // When the resolved color converts to null, the swatch falls back to Transparent.
            SetBarColor(AssociatedObject, color.ToPlatformColor() ?? Colors.Transparent);
        }
        void OnDiagramChanged() {
            // Theme is bound rather than read once, so later theme changes on the diagram reach
            // UpdateBarColor. Clearing the binding stops tracking a removed diagram.
            if(Diagram != null)
                BindingOperations.SetBinding(this, ThemeProperty, new Binding(DiagramControl.ThemeProperty.Name) { Source = Diagram });
            else
                BindingOperations.ClearBinding(this, ThemeProperty);
        }
    }
    public class DiagramColorEditBehavior : Mvvm.UI.Interactivity.Behavior<ExtendedColorEdit> {
        /// <summary>
        /// This theme color is used for the default edit unit when EditablePropertyName is set
        /// while EditorColor is still empty.
        /// </summary>
        private const DiagramThemeColorId DefaultColorId = DiagramThemeColorId.Black1;
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register("Diagram", typeof(DiagramControl), typeof(DiagramColorEditBehavior), new PropertyMetadata(null));
        /// <summary>
        /// This binds two-way by default, so the edit unit built from the editor's choice flows
        /// back to the bound source. A change from either side refreshes the editor's value.
        /// </summary>
        public static readonly DependencyProperty DiagramColorProperty =
            DependencyProperty.Register("DiagramColor", typeof(DiagramItemEditUnit), typeof(DiagramColorEditBehavior), 
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DiagramColorEditBehavior)d).UpdateColorEditColor())
            );
        /// <summary>
        /// Written through the key from the private setter. A change here is what pushes a new
        /// choice into DiagramColor.
        /// </summary>
        public static readonly DependencyPropertyKey EditorColorPropertyKey =
            DependencyProperty.RegisterReadOnly("EditorColor", typeof(DiagramItemEditUnit), typeof(DiagramColorEditBehavior), 
                new FrameworkPropertyMetadata(null, (d, e) => ((DiagramColorEditBehavior)d).OnEditorColorChanged()));
        public static readonly DependencyProperty EditorColorProperty = EditorColorPropertyKey.DependencyProperty;
        /// <summary>
        /// Mirrors ExtendedColorEdit.LastAppliedColor through the binding made in OnAttached, so a
        /// change in the editor raises a callback in this behavior.
        /// </summary>
        public static readonly DependencyProperty LastAppliedColorProperty =
            DependencyProperty.Register("LastAppliedColor", typeof(Color?), typeof(DiagramColorEditBehavior), new PropertyMetadata(null, 
                (d, e) => ((DiagramColorEditBehavior)d).OnColorEditLastAppliedColorChanged()));
        string editablePropertyName;

        static DiagramItemEditUnit GetDefaultEditUnit(string editablePropertyName) {
            return DiagramItemEditUnit.CreateEditUnit(DiagramItemStyleHelper.GetColorIdPropertyDescriptor(editablePropertyName), DefaultColorId);
        }
        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }
        public DiagramItemEditUnit DiagramColor {
            get { return (DiagramItemEditUnit)GetValue(DiagramColorProperty); }
            set { SetValue(DiagramColorProperty, value); }
        }
        public DiagramItemEditUnit EditorColor {
            get { return (DiagramItemEditUnit)GetValue(EditorColorProperty); }
            private set { SetValue(EditorColorPropertyKey, value); }
        }
        public Color? LastAppliedColor {
            get { return (Color?)GetValue(LastAppliedColorProperty); }
            set { SetValue(LastAppliedColorProperty, value); }
        }
        public string EditablePropertyName {
            get { return editablePropertyName; }
            set {
                if(editablePropertyName != value) {
                    editablePropertyName = value;
                    OnEditablePropertyNameChanged();
                }
            }
        }

        public DiagramColorEditBehavior() {
            Mvvm.UI.Interactivity.Internal.InteractionHelper.SetBehaviorInDesignMode(this, Mvvm.UI.Interactivity.Internal.InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }
        protected override void OnAttached() {
            base.OnAttached();
            BindingOperations.SetBinding(this, LastAppliedColorProperty, new Binding(ExtendedColorEdit.LastAppliedColorProperty.Name) { Source = AssociatedObject });
            UpdateColorEditColor();
        }
        protected override void OnDetaching() {
            BindingOperations.ClearBinding(this, LastAppliedColorProperty);
            base.OnDetaching();
        }
        void OnColorEditLastAppliedColorChanged() {
            // Ignores the reset to null made by UpdateColorEditColor, which also arrives through
            // the binding.
            if(!AssociatedObject.LastAppliedColor.HasValue) return;
            // A color from the theme colors group is stored as its matching theme color id in the
            // diagram palette, under the color-id descriptor. Any other color becomes a
            // SolidColorBrushInfo under the plain color descriptor. This relies on
            // ExtendedColorEdit setting the palette name before the color.
            var isThemeColor = AssociatedObject.EditColorPaletteName == EditorLocalizer.GetString(EditorStringId.ColorEdit_ThemeColorsCaption);
            var propertyDescriptor = isThemeColor
                ? DiagramItemStyleHelper.GetColorIdPropertyDescriptor(EditablePropertyName)
                : DiagramItemStyleHelper.GetColorPropertyDescriptor(EditablePropertyName);
            var color = AssociatedObject.LastAppliedColor.Value.ToCoreColor();
            var value = isThemeColor ?
                       (object)DiagramItemStyleHelper.GetColorIdByColor(Diagram.Theme.ColorPalette, color).Value
                       : new SolidColorBrushInfo(color);
            EditorColor = DiagramItemEditUnit.CreateEditUnit(propertyDescriptor, value);
        }
        void OnEditorColorChanged() {
            // Copying the value to DiagramColor hands the choice to the two-way binding. The
            // editor then displays the resolved color.
            DiagramColor = EditorColor;
            UpdateColorEditColor();
        }
        void OnEditablePropertyNameChanged() {
            // Keeps an existing choice and otherwise installs the default Black1 theme unit.
            // Through OnEditorColorChanged, that unit also becomes DiagramColor.
            EditorColor = EditorColor ?? GetDefaultEditUnit(EditablePropertyName);
        }
        void UpdateColorEditColor() {
            if(Diagram != null && AssociatedObject != null) {
                var colorEdit = AssociatedObject;
                var color = DiagramItemStyleHelper.GetColorByEditUnit(DiagramColor, EditablePropertyName, Diagram.Theme.With(x => x.ColorPalette));
                // If the edit unit resolves to no color, the editor shows the default color taken
                // from the diagram's brush for this property.
                colorEdit.EditValue = (color ?? DiagramItemStyleHelper.GetDefaultColorFromBrush(Diagram, EditablePropertyName)).ToPlatformColor();
                // Clearing LastAppliedColor makes picking the same color again a real change that
                // raises the callback once more.
                AssociatedObject.LastAppliedColor = null;
            }
        }
    }
}
