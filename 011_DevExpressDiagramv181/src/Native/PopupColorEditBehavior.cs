/*
 * Keeps an ExtendedColorEdit and a diagram item color property in step in both directions.
 * Attaching binds the behavior's Diagram and LastAppliedColor to the editor's own; Diagram in turn
 * binds Theme, which loads the theme palette into the editor. When the user applies a color, it
 * becomes an edit unit in the read-only EditorColor, is copied to the two-way DiagramColor, and
 * the editor value is refreshed. Changes arriving through DiagramColor or Diagram also refresh the
 * editor, showing the color resolved from the edit unit or the diagram's default.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Ribbon;
using DevExpress.Mvvm.Native;


namespace DevExpress.Xpf.Diagram.Native {
    public class PopupColorEditBehavior : Behavior<ExtendedColorEdit> {
        /// <summary>
        /// Name of the diagram item property whose color is edited; it selects the descriptors and
        /// default colors used below.
        /// </summary>
        private string editablePropertyName;

        public static readonly DependencyProperty DiagramProperty;
        public static readonly DependencyProperty ThemeProperty;
        public static readonly DependencyProperty LastAppliedColorProperty;
        public static readonly DependencyProperty DiagramColorProperty;
        public static readonly DependencyPropertyKey EditorColorPropertyKey;
        public static readonly DependencyProperty EditorColorProperty;

        /// <summary>
        /// Theme color id placed in the default edit unit when no EditorColor exists yet.
        /// </summary>
        private const DiagramThemeColorId DefaultColorId = (DiagramThemeColorId)44;
        static PopupColorEditBehavior() {
            var registrator = DependencyPropertyRegistrator<PopupColorEditBehavior>.New()
                .Register((PopupColorEditBehavior d) => d.Diagram, out DiagramProperty, (DiagramControl)null, (d, e) => d.OnDiagramChanged())
                .Register((PopupColorEditBehavior d) => d.Theme, out ThemeProperty, (DiagramTheme)null, (d, e) => d.OnThemeChanged())
                .Register((PopupColorEditBehavior d) => d.LastAppliedColor, out LastAppliedColorProperty, System.Windows.Media.Colors.Transparent, (d, e) => d.OnColorEditLastAppliedColorChanged())
                .Register((PopupColorEditBehavior x) => x.DiagramColor, out DiagramColorProperty, null, (d, e) => d.UpdateColorEditColor(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .RegisterReadOnly((PopupColorEditBehavior x) => x.EditorColor, out EditorColorPropertyKey, out EditorColorProperty, null, (d, e) => d.OnEditorColorChanged());
        }

        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        public DiagramTheme Theme {
            get { return (DiagramTheme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        public System.Windows.Media.Color LastAppliedColor {
            get { return (System.Windows.Media.Color)GetValue(LastAppliedColorProperty); }
            set { SetValue(LastAppliedColorProperty, value); }
        }

        public DiagramItemEditUnit DiagramColor {
            get { return (DiagramItemEditUnit)GetValue(DiagramColorProperty); }
            set { SetValue(DiagramColorProperty, value); }
        }

        public DiagramItemEditUnit EditorColor {
            get { return (DiagramItemEditUnit)GetValue(EditorColorProperty); }
            private set { SetValue(EditorColorPropertyKey, value); }
        }

        private static DiagramItemEditUnit GetDefaultEditUnit(string editablePropertyName) {
            // Builds an edit unit for the color-id descriptor of the named property, holding
            // DefaultColorId.
            return DiagramItemEditUnit.CreateEditUnit(DiagramItemStyleHelper.GetColorIdPropertyDescriptor(editablePropertyName), DefaultColorId);
        }

        public string EditablePropertyName {
            get {
                return editablePropertyName;
            }
            set {
                // Setting the same name again is ignored, so the default edit unit is not
                // reconsidered.
                if (editablePropertyName == value)
                    return;
                editablePropertyName = value;
                OnEditablePropertyNameChanged();
            }
        }

        public PopupColorEditBehavior() {
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }

        protected override void OnAttached() {
            base.OnAttached();
            BindingOperations.SetBinding(this, LastAppliedColorProperty, new Binding(ExtendedColorEdit.LastAppliedColorProperty.Name) { Source = AssociatedObject });
            BindingOperations.SetBinding(this, DiagramProperty, new Binding(ExtendedColorEdit.DiagramProperty.Name) { Source = AssociatedObject });
        }

        protected override void OnDetaching() {
            BindingOperations.ClearBinding(this, LastAppliedColorProperty);
            BindingOperations.ClearBinding(this, DiagramProperty);
            base.OnDetaching();
        }

        private void OnDiagramChanged() {
            BindingOperations.ClearBinding(this, ThemeProperty);
            if (Diagram != null) {
                BindingOperations.SetBinding(this, ThemeProperty, new Binding(DiagramControl.ThemeProperty.Name) { Source = Diagram });
            }
            // Refreshes the editor value, since a new diagram can resolve the same edit unit to a
            // different color.
            UpdateColorEditColor();
        }

        private void OnThemeChanged() {
            // Without a theme or an attached editor the editor's palettes are left as they are.
            if (Theme == null || AssociatedObject == null)
                return;
            AssociatedObject.Palettes = DiagramThemeHelper.GetColorEditPalette(Theme.ColorPalette);
        }

        private void OnColorEditLastAppliedColorChanged() {
            // The value is null after UpdateColorEditColor resets it, and then there is nothing
            // new to store.
            if (!AssociatedObject.LastAppliedColor.HasValue)
                return;
            // The palette name decides the kind of edit unit: when the editor's palette matches
            // this localized name, the color is stored as the theme color id found in the
            // diagram's palette; otherwise it is stored as a fixed SolidColorBrushInfo under the
            // plain color descriptor.
            bool isThemeColorEditor = AssociatedObject.EditColorPaletteName == EditorLocalizer.GetString((EditorStringId)52);
            PropertyDescriptor propertyDescriptor = isThemeColorEditor ? DiagramItemStyleHelper.GetColorIdPropertyDescriptor(EditablePropertyName) : DiagramItemStyleHelper.GetColorPropertyDescriptor(EditablePropertyName);
            Color drawingColor = AssociatedObject.LastAppliedColor.Value.ToCoreColor();
            object value = isThemeColorEditor ? (object)DiagramItemStyleHelper.GetColorIdByColor(Diagram.Theme.ColorPalette, drawingColor).Value : new SolidColorBrushInfo(drawingColor);
            EditorColor = DiagramItemEditUnit.CreateEditUnit(propertyDescriptor, value);
        }

        private void OnEditorColorChanged() {
            // Pushes the edit unit to whatever DiagramColor is bound to; the explicit update below
            // still runs when DiagramColor already held this unit and its callback did not fire.
            DiagramColor = EditorColor;
            UpdateColorEditColor();
        }

        private void OnEditablePropertyNameChanged() {
            // Fills EditorColor only when it is empty, and the default unit then reaches
            // DiagramColor through OnEditorColorChanged; an existing unit is kept even if the
            // property name changes.
            EditorColor = EditorColor ?? GetDefaultEditUnit(EditablePropertyName);
        }

        private void UpdateColorEditColor() {
            if (Diagram != null && AssociatedObject != null) {
                var colorEdit = AssociatedObject;
                // Same resolution as the color viewer: the edit unit read through the theme
                // palette, falling back to the diagram default for EditablePropertyName.
                var drawingColor = DiagramItemStyleHelper.GetColorByEditUnit(DiagramColor, EditablePropertyName, MayBe.With(Diagram.Theme, x => x.ColorPalette));
                colorEdit.EditValue = (drawingColor ?? DiagramItemStyleHelper.GetDefaultColorFromBrush(Diagram, EditablePropertyName)).ToPlatformColor();
                // Resetting LastAppliedColor makes a later apply of the same color a change again
                // on the editor; the callback this triggers returns early on null.
                AssociatedObject.LastAppliedColor = null;
            }
        }
    }
}
