/*
 * Keeps a bar sub-menu of check items in step with the diagram's current selection. Check marks
 * are computed only when the popup opens: each BarCheckItem with a CommandParameter is checked
 * through the subclass's GetState. The enabled state is refreshed eagerly on attach, on a change
 * of the Diagram property and on every SelectionChanged of the bound diagram. Subclasses supply
 * the rule for image scale, image stretch mode, container padding and header padding.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Internal;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Diagram.Core;
using System.Globalization;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public abstract class SetCheckItemsStateBehaviorBase<T> : Behavior<BarSubItem>{
        #region Static
        /// <summary>
        /// Registers DiagramProperty with a change callback that moves the SelectionChanged
        /// subscription from the old diagram to the new one.
        /// </summary>
        static SetCheckItemsStateBehaviorBase() {
            DependencyPropertyRegistrator<SetCheckItemsStateBehaviorBase<T>>.New()
            .Register(x => x.Diagram, out DiagramProperty, null, (s, e) => s.OnDiagramChanged((DiagramControl)e.OldValue));
        }
        #endregion
        public SetCheckItemsStateBehaviorBase() {
            // The behavior is set to run in the designer as well as at run time.
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }
        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }
        public static readonly DependencyProperty DiagramProperty;
        protected override void OnDetaching() {
            base.OnDetaching();
            // Detaching removes only the popup handler; the diagram's SelectionChanged
            // subscription stays until Diagram is changed or cleared.
            AssociatedObject.Popup -= OnPopupOpen;
        }
        protected override void OnAttached() {
            base.OnAttached();
            // Runs before the popup handler is hooked; if Diagram is not yet set it does nothing,
            // and OnDiagramChanged applies the state once it is.
            UpdateUIState();
            AssociatedObject.Popup += OnPopupOpen;
        }
        
        protected abstract bool GetState(object parameterValue);
        void UpdateCheckItemStateCore(BarCheckItem checkItem) {
            // Items without a parameter keep whatever check state they already have.
            if(checkItem.CommandParameter == null)
                return;
            checkItem.IsChecked = GetState(checkItem.CommandParameter);
        }
        void OnPopupOpen(object sender, EventArgs e) {
            // Only direct BarCheckItem children are updated; other item types in Items are
            // skipped.
            AssociatedObject.Items.OfType<BarCheckItem>().ForEach(UpdateCheckItemStateCore);
        }
        void OnDiagramChanged(DiagramControl oldValue) {
            // Unhooking the old diagram stops its selection changes from driving this menu after a
            // switch.
            if(oldValue != null)
                oldValue.SelectionChanged -= Diagram_SelectionChanged;
            if(Diagram != null)
                Diagram.SelectionChanged += Diagram_SelectionChanged;
            UpdateUIState();
        }
        void Diagram_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e) {
            UpdateUIState();
        }
        void UpdateUIState() {
            // Guards calls from the property-change callback that can arrive before attachment,
            // and the case where Diagram was cleared.
            if(AssociatedObject == null || Diagram == null)
                return;
            AssociatedObject.IsEnabled = IsAssociatedObjectEnabled();
        }
        /// <summary>
        /// By default the sub-menu stays enabled regardless of selection.
        /// </summary>
        protected virtual bool IsAssociatedObjectEnabled() { return true; }

    }
    public class SetImageScaleBarSubItemBehavior : SetCheckItemsStateBehaviorBase<double> {
        protected override bool GetState(object parameter) {
            // The parameter is read in the invariant culture, so "0.5" means 0.5 on any locale.
            return DiagramControlActions.IsScaleAppliedForSelectedImages(Diagram, Convert.ToDouble(parameter, CultureInfo.InvariantCulture));
        }
        protected override bool IsAssociatedObjectEnabled() {
            // Enabled only when the selection allows setting a parameter on images whose Image is
            // non-null.
            return DiagramControlActions.CanSetSelectedItemsParameter<IDiagramImage>(Diagram, x => x.Image != null);
        }
    }
    public class SetStretchModeBarSubItemBehavior : SetCheckItemsStateBehaviorBase<string> {
        protected override bool GetState(object parameter) {
            // The parameter text must be an exact StretchMode member name; Enum.Parse throws on
            // any other text.
            return DiagramControlActions.IsValueAppliedForSelectedItems<IDiagramImage>(Diagram, (x)=>x.StretchMode == (StretchMode)Enum.Parse(typeof(StretchMode), Convert.ToString(parameter, CultureInfo.InvariantCulture)));
        }
        protected override bool IsAssociatedObjectEnabled() {
            // Enabled when at least one selected item is an image, whether or not it holds a
            // picture.
            return Diagram.SelectedItems.Any(x => x is IDiagramImage);
        }
    }
    public class SetPaddingBarSubItemBehavior : SetCheckItemsStateBehaviorBase<double> {
        protected override bool GetState(object parameter) {
            // The parameter becomes a uniform thickness and is compared within 1e-10, so "10"
            // matches a padding of 10 on every side.
            return DiagramControlActions.IsValueAppliedForSelectedItems<IDiagramContainer>(Diagram, (x) => MathHelper.AreEqual(x.Padding, new ThicknessInfo(Convert.ToDouble(parameter, CultureInfo.InvariantCulture)), 1e-10));
        }
        protected override bool IsAssociatedObjectEnabled() {
            return Diagram.SelectedItems.Any(x => x is IDiagramContainer);
        }
    }
    /// <summary>
    /// Inherits the enablement rule (any container selected) and changes only which padding is
    /// compared.
    /// </summary>
    public class SetHeaderPaddingBarSubItemBehavior : SetPaddingBarSubItemBehavior {
        protected override bool GetState(object parameter) {
            return DiagramControlActions.IsValueAppliedForSelectedItems<IDiagramContainer>(Diagram, (x) => MathHelper.AreEqual(x.HeaderPadding, new ThicknessInfo(Convert.ToDouble(parameter, CultureInfo.InvariantCulture)), 1e-10));
        }
    }
}
