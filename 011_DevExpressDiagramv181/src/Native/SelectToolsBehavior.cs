/*
 * Ribbon behaviors that start a diagram tool and then switch the ribbon to a tool page. Click in
 * the base runs the ExecuteCommand hook, then selects each visible page named ToolsPageName in
 * every category of the nearest RibbonControl ancestor. The gallery variant starts a ContainerTool
 * for the clicked item; the bar button variant runs the button's own command before calling Click.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Xpf.Ribbon;
using DevExpress.Diagram.Core;
using System.Windows;
using DevExpress.Internal;
using DevExpress.Xpf.Core.Native;
using System;

namespace DevExpress.Xpf.Diagram.Native {
    public abstract class SelectToolsBehaviorBase<T> : Behavior<T> where T : DependencyObject {
        public string ToolsPageName { get; set; }

        public SelectToolsBehaviorBase() {
            InteractionHelper.SetBehaviorInDesignMode(this, InteractionBehaviorInDesignMode.AsWellAsNotInDesignMode);
        }

        /// <summary>
        /// Does nothing by default, so a subclass without an override only switches pages.
        /// </summary>
        protected virtual void ExecuteCommand(EventArgs e) { }

        public void Click(object sender, EventArgs e) {
            ExecuteCommand(e);
            RibbonControl rootRibbon = LayoutHelper.FindLayoutOrVisualParentObject<RibbonControl>(AssociatedObject, true);
            // With no ribbon ancestor or an empty ToolsPageName no page changes; pages with the
            // name that are not visible are skipped.
            if (rootRibbon != null && !string.IsNullOrEmpty(ToolsPageName))
                rootRibbon.SelfCategories.ForEach(category => 
                    category.Pages.ForEach(page => {
                        if (page.Name == ToolsPageName && page.ActualIsVisible)
                            page.IsSelected = true;
                    })
                );
        }
    }

    public class SelectContainerToolsBehavior : SelectToolsBehaviorBase<Gallery> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.ItemClick += Click;
        }

        protected override void OnDetaching() {
            AssociatedObject.ItemClick -= Click;
            base.OnDetaching();
        }

        protected override void ExecuteCommand(EventArgs e) {
            DiagramControl.GetDiagram(AssociatedObject).Do(x => {
                // The clicked item's DataContext must be a ContainerShapeDescription, or the cast
                // throws; focus then moves to the diagram's layersHost.
                x.Commands.UseTool.Execute(new ContainerTool((ContainerShapeDescription)((GalleryItemEventArgs)e).Item.DataContext));
                x.layersHost.Focus();
            });
        }
    }

    public class SelectImageToolsBehavior : SelectToolsBehaviorBase<BarButtonItem> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.BeforeCommandExecute += SelectImageTools;
        }
        void SelectImageTools(object sender, ItemClickEventArgs e) {
            // Runs the item's command with a null parameter before the page switch in Click, then
            // marks the event handled.
            AssociatedObject.Command.Do(x => x.Execute(null));
            Click(sender, e);
            e.Handled = true;
        }
        protected override void OnDetaching() {
            AssociatedObject.BeforeCommandExecute -= SelectImageTools;
            base.OnDetaching();
        }
    }
}
