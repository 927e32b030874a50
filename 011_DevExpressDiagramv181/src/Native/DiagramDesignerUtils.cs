/*
 * Lets a developer edit a DiagramControl inside a modal, themed designer window and writes the
 * result back into the model-item tree behind it. RunDesignTimeDesigner edits a diagram directly,
 * and RunTemplateDesigner edits its TemplateDiagram property. Both run RunDesignerCore, which
 * prepares the window, opens an edit scope and hands control to DiagramDesigner.RunDesignerCore
 * with the window callbacks in WindowTraits. If the user applies changes,
 * GetRootDeserializationContext replays the designer's items into the model, FixSerialization
 * stores points as text, and the scope is committed; otherwise it is reverted. Ribbon changes are
 * queued as controller actions and run together in UpdateRibbonItemsCore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Localization;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity.Internal;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.UI.Native.ViewGenerator.Model;
using DevExpress.Utils;
using DevExpress.Utils.About;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.PropertyGrid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using RibbonPageGroup = DevExpress.Xpf.Ribbon.RibbonPageGroup;
using System.Diagnostics;
namespace DevExpress.Xpf.Diagram.Native {
    public static class DiagramDesignerUtils {
        /// <summary>
        /// Window callbacks for the shared designer logic. The closing handler cancels closing
        /// whenever the supplied function returns true. The dialog callback blocks in ShowDialog.
        /// The title callbacks bind or clear a Window property, found by name, to a control
        /// property through a converter.
        /// </summary>
        internal static readonly FormTraits<Control, Window, CancelEventHandler> WindowTraits = new FormTraits<Control, Window, CancelEventHandler>(
            form => (_, e) => e.Cancel = form(),
            (form, handler) => form.Closing += handler,
            (form, handler) => form.Closing -= handler,
            (form, action) => form.Loaded += (o, e) => action(),
            form => form.Close(),
            (form, ownerHandle) => {
                // Setting Owner to the native handle makes the host window own the dialog, even
                // though that host is not a WPF window.
                new WindowInteropHelper(form) { Owner = ownerHandle };
                form.ShowDialog();
            },
            Window.GetWindow,
            (window, control, windowPropertyName,
            controlPropertyName, titleConverter) => {
                Binding titleBinding = new Binding(windowPropertyName) { Source = control, Mode = BindingMode.OneWay, Converter = new TemplateDesignerTitleConverter(titleConverter) };
                DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromName(windowPropertyName, typeof(Window), typeof(Window));
                window.SetBinding(dpd.DependencyProperty, titleBinding);
            },
            (window, windowPropertyName) => {
                DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromName(windowPropertyName, typeof(Window), typeof(Window));
                BindingOperations.ClearBinding(window, dpd.DependencyProperty);
            },
            window => ExpressionHelper.GetPropertyName<Window, string>(x => x.Title));
        internal static void RunDesignTimeDesigner(IModelItem modelItem, DiagramDesignerControl designerDiagram, IntPtr ownerWindowHandle, Theme theme, Func<Window, object> getImageForInsert) {
            RunDesignerCore(modelItem, modelItem, null, null, designerDiagram, ownerWindowHandle, theme, getImageForInsert, null);
        }
        /// <summary>
        /// Edits the object held in the TemplateDiagram property, not modelItem itself, and creates
        /// that object on first use.
        /// </summary>
        internal static void RunTemplateDesigner(IModelItem modelItem, DiagramDesignerControl designerDiagram, IntPtr ownerWindowHandle, Theme theme, Func<Window, object> getImageForInsert) {
            IModelProperty templateDiagramProperty = modelItem.Properties["TemplateDiagram"];
            InitializeTemplateDiagram(designerDiagram);
            RunDesignerCore(modelItem, templateDiagramProperty.Value, () => {
                // When no template exists yet, a new DiagramControl model item is created and
                // assigned, and the fresh value is returned for editing.
                templateDiagramProperty.SetValue(modelItem.Context.CreateItem(typeof(DiagramControl)));
                return templateDiagramProperty.Value;
            }, (templateDiagram) => {
                IModelItem parent = modelItem.Parent;
                // Design properties are copied from the parent's current value; if modelItem has
                // no parent, the AssociatedObject property's value is used instead.
                TemplateDiagramDesigner.SetDiagramDesignProperties((DiagramControl)parent.Return(x => x.GetCurrentValue(), () => modelItem.Properties["AssociatedObject"].Value.GetCurrentValue()), templateDiagram);
            }, designerDiagram, ownerWindowHandle, theme, getImageForInsert, TemplateDiagramDesigner.WindowTitleConverter);
        }
        internal static void InitializeTemplateDiagram(DiagramControl designerDiagram) {
            // The ribbon exists only once the control has loaded. The as-cast may give null, which
            // GetRibbon tolerates, so a plain DiagramControl simply gets no ribbon changes.
            designerDiagram.Loaded += (o, e) => UpdateRibbon(designerDiagram as DiagramDesignerControl);
            TemplateDiagramDesigner.InitializeTemplateDesignerDiagram(designerDiagram, (item) => designerDiagram.CreateAdornerEx<BindingIndicatorAdorner, IBindingIndicatorAdorner>(new BindingIndicatorAdorner((DiagramItem)item)), ShowBindingEditorDialog);
        }
        internal static void UpdateRibbon(DiagramDesignerControl designerDiagram) {
            DiagramRibbonControl ribbon = GetRibbon(designerDiagram);
            if (ribbon == null)
                return;
            // Customization is switched off before items are moved and hidden, so the user cannot
            // restore the hidden items.
            ribbon.AllowCustomization = false;
            MoveTemplateDesignerRibbonItems(designerDiagram);
            HideRibbonContainerElements(designerDiagram, TemplateDiagramDesigner.HiddenRibbonPages);
            HideRibbonContainerElements(designerDiagram, TemplateDiagramDesigner.HiddenRibbonGroups);
            HideRibbonItems(designerDiagram, TemplateDiagramDesigner.HiddenRibbonItems);
        }
        static void RunDesignerCore(IModelItem root, IModelItem originalDiagramModelItem, Func<IModelItem> createOriginalDiagramModelItem, Action<DiagramControl> updateDesign, DiagramControl designerDiagram, IntPtr ownerWindowHandle, Theme theme, Func<Window, object> getImageForInsert, Func<string, string> windowTitleConverter) {
            DiagramControl originalDiagram = originalDiagramModelItem.With(x => (DiagramControl)x.GetCurrentValue());
            // Throws if there is neither an existing diagram to edit nor a way to create one.
            if (originalDiagram == null && createOriginalDiagramModelItem == null)
                throw new InvalidOperationException();
            PrepareWindow(designerDiagram, theme);
            if (getImageForInsert != null) {
                designerDiagram.ShowingOpenImageDialog += (o, e) => {
                    Window window = Window.GetWindow((DependencyObject)o);
                    e.ImageSourceToOpen = getImageForInsert(window);
                    // A null image from the callback cancels the open-image dialog instead of
                    // inserting nothing.
                    e.Cancel = e.ImageSourceToOpen == null;
                };
                // A Uri is reduced to its OriginalString; any other image data is passed through
                // unchanged.
                designerDiagram.CustomLoadImage += (o, e) => e.ImageSource = (e.ImageData as Uri)
                    .Return<Uri, object>(x => x.OriginalString, () => e.ImageData);
            }
            // The designer diagram behaves as a runtime control inside the window, with behaviors
            // enabled, even when hosted by a design-time tool.
            DesignerProperties.SetIsInDesignMode(designerDiagram, false);
            InteractionHelper.SetEnableBehaviorsInDesignTime(designerDiagram, true);
            DiagramDesigner.InitializeDesignerDiagram(designerDiagram);
            IModelItem actualOriginalDiagramModelItem = originalDiagramModelItem;
            // Every write to the model during the session goes through this one scope, so the
            // whole edit is either committed or reverted as a unit.
            using (IModelEditingScope editScope = root.BeginEdit("Applying changes to DiagramControl")) {
                bool needCommitTransaction = false;
                if (originalDiagram == null) {
                    actualOriginalDiagramModelItem = createOriginalDiagramModelItem();
                    // The scope is updated before the new item's current value is read and given
                    // default serializable properties.
                    editScope.Update();
                    originalDiagram = (DiagramControl)actualOriginalDiagramModelItem.GetCurrentValue();
                    TemplateDiagramDesigner.SetDefaultSerializableDiagramProperties(originalDiagram);
                }
                updateDesign.
                    Do(x => x(originalDiagram));
                Stopwatch timer = new Stopwatch();
                timer.Start();
                DiagramDesigner.RunDesignerCore<DiagramControl, Control, Window, CancelEventHandler>(originalDiagram, designerDiagram, ownerWindowHandle,
                (executeApplyChanges) => {
                    executeApplyChanges(GetRootDeserializationContext(actualOriginalDiagramModelItem));
                    needCommitTransaction = true;
                }, WindowTraits, (customRibbonItemsInfo) => {
                    // Property-grid and ribbon setup wait for Loaded, because the pane and the
                    // ribbon are reached through the loaded control.
                    designerDiagram.Loaded += (o, e) => {
                        DiagramDesignerControl designer = designerDiagram as DiagramDesignerControl;
                        UpdatePropertyGrid(designer);
                        HideRibbonItems(designer, DiagramDesigner.HiddenRibbonItems);
                        AddCustomRibbonItems(designer, customRibbonItemsInfo);
                    };
                }, windowTitleConverter);
                // With no applied changes, Revert also drops a template model item created above.
                if (needCommitTransaction) {
                    FixSerialization(designerDiagram, actualOriginalDiagramModelItem);
                    editScope.Complete();
                } else
                    editScope.Revert();
                // The timer covers the whole modal session. The message below names Save or
                // Discard and the elapsed time.
                timer.Stop();
                UAlgo.Default.DoEvent(10, 3, string.Format("Designer - {0} Changes. Time - {1}", needCommitTransaction ? "Save" : "Discard", timer.Elapsed));
            }
        }
        static void UpdatePropertyGrid(DiagramDesignerControl designer) {
            LayoutPanel propPane = designer.GetPropertiesPane();
            if (propPane == null)
                return;
            propPane.ItemWidth = new GridLength(360);
            (LayoutHelper.FindElementByType(propPane, typeof(PropertyGridControl)) as PropertyGridControl)
                .Do(x => x.ValueColumnWidth = new GridLength(90));
        }
        internal static void PrepareWindow(DiagramControl designerDiagram, Theme theme) {
            ThemedWindow window = new ThemedWindow() { ShowInTaskbar = false, WindowState = WindowState.Maximized, Icon = (ImageSource)DiagramImageExtension.GetDiagramImage("DevExpress.Diagram.Core.Images.DX.ico"), UseLayoutRounding = true };
            Binding titleBinding = new Binding(DiagramControl.TitleProperty.Name) { Source = designerDiagram };
            window.SetBinding(Window.TitleProperty, titleBinding);
            window.Content = designerDiagram;
            if (theme != null)
                ThemeManager.SetTheme(window, theme);
        }
        /// <summary>
        /// Builds the callbacks that write designer items back to the model. itemMap pairs each
        /// added designer item with its new model item, and the connector callback depends on it. A
        /// connector and the top-level item it targets must already be added, or the dictionary
        /// lookup throws.
        /// </summary>
        static RootDeserializationContext GetRootDeserializationContext(IModelItem diagramModelItem) {
            Dictionary<IDiagramItem, IModelItem> itemMap = new Dictionary<IDiagramItem, IModelItem>();
            return new RootDeserializationContext(
            () => {
                // Resetting the collection first means the replay rebuilds the Items list from
                // scratch instead of merging into it.
                diagramModelItem.Properties["Items"].Collection.Clear();
                return true;
            },
            (item) => {
                itemMap[item] = diagramModelItem.Properties["Items"].Collection.Add(item);
                return true;
            },
            (property, value) => UpdateProperty(diagramModelItem, property, x => x.SetValue(value)),
            (property, _) => UpdateProperty(diagramModelItem, property, x => x.If(y => !y.IsReadOnly)?.ClearValue()),
            (connector, item, pointType) => {
                IModelItem modelItemConnector = itemMap[connector];
                // The chain is reversed and its first element dropped. The next element is looked
                // up in itemMap, and each deeper element is found by its index in the Items
                // collection of the model item above it.
                IEnumerable<IDiagramItem> parents = item.GetParentsIncludingSelf().Reverse().Skip(1);
                IModelItem modelItem = itemMap[parents.First()];
                parents.Skip(1).ForEach(child => {
                    modelItem = GetNestedModelItems(modelItem)[child.GetIndexInOwnerCollection()];
                });
                // The first branch binds the connector's begin item and clears its begin point;
                // the second does the same for the end. Clearing the point lets the bound item
                // decide where the connector attaches.
                pointType.Match(() => {
                    modelItemConnector.Properties[ExpressionHelper.GetPropertyName<IDiagramConnector, IDiagramItem>(x => x.BeginItem)].SetValue(GetBindingValue(modelItem));
                    modelItemConnector.Properties[ExpressionHelper.GetPropertyName<IDiagramConnector, Point>(x => x.BeginPoint)].ClearValue();
                }, () => {
                    modelItemConnector.Properties[ExpressionHelper.GetPropertyName<IDiagramConnector, IDiagramItem>(x => x.EndItem)].SetValue(GetBindingValue(modelItem));
                    modelItemConnector.Properties[ExpressionHelper.GetPropertyName<IDiagramConnector, Point>(x => x.EndPoint)].ClearValue();
                });
            });
        }
        static bool UpdateProperty(IModelItem modelItem, PropertyDescriptor property, Action<IModelProperty> update) {
            IModelProperty modelProperty = modelItem.Properties.Find(property.Name);
            if (modelProperty != null) {
                update(modelProperty);
                return true;
            }
            return false;
        }
        static Binding GetBindingValue(IModelItem shape) {
            // Connectors refer to shapes with ElementName, so an unnamed shape is first given a
            // name that is unique within its enclosing diagram.
            if (string.IsNullOrEmpty(shape.Name)) {
                // Example: for type DiagramShape the base is "diagramShape". If diagramShape1 and
                // diagramShape2 already exist, index stops at 3 and the name is diagramShape3.
                string propertyName = char.ToLowerInvariant(shape.ItemType.Name[0]) + shape.ItemType.Name.Substring(1);
                IModelItem root = shape;
                // Climbs to the nearest DiagramControl ancestor, or to the top item, so that all
                // names in that tree are checked.
                while (root.Parent != null && !typeof(DiagramControl).IsAssignableFrom(root.ItemType))
                    root = root.Parent;
                HashSet<string> names = new HashSet<string>(GetDiagramModelItems(root).Select(x => x.Name).Where(x => !string.IsNullOrEmpty(x)));
                int index = 1;
                while (names.Contains(propertyName + index))
                    index++;
                shape.Name = propertyName + index;
            }
            return new Binding() { ElementName = shape.Name };
        }
        /// <summary>
        /// Pairs designer children with flattened model items by position, so both must list items
        /// in the same order. Connector points and connection points are written in their string
        /// form.
        /// </summary>
        static void FixSerialization(DiagramControl designerDiagram, IModelItem diagramModelItem) {
            IDiagramItem[] items = designerDiagram.RootItem.GetChildren().ToArray();
            IModelItem[] modelItems = GetDiagramModelItems(diagramModelItem).ToArray();
            for (int i = 0; i < items.Length; i++) {
                if (items[i] is DiagramConnector)
                    modelItems[i].Properties[ExpressionHelper.GetPropertyName<IDiagramConnector, DiagramPointCollection>(x => x.Points)].SetValue(DiagramPointCollection.Format(((DiagramConnector)items[i]).Points));
                if (items[i].ConnectionPoints != null)
                    modelItems[i].Properties[ExpressionHelper.GetPropertyName<IDiagramItem, DiagramPointCollection>(x => x.ConnectionPoints)].SetValue(DiagramPointCollection.Format(items[i].ConnectionPoints));
                try {
                    modelItems[i].Properties[ExpressionHelper.GetPropertyName<IDiagramItem, DiagramPointCollection>(x => x.ActualConnectionPoints)].ClearValue();
                } catch {
                }
            }
        }
        internal static IEnumerable<IModelItem> GetDiagramModelItems(IModelItem diagramModelItem) {
            // Returns every descendant reachable through nested Items properties, not just the
            // direct children.
            return GetNestedModelItems(diagramModelItem).Flatten(GetNestedModelItems);
        }
        static IModelItem[] GetNestedModelItems(IModelItem diagramModelItem) {
            string propertyName = "Items";
            // A model item without an Items property yields an empty array, which ends the
            // recursion in Flatten.
            return diagramModelItem.Properties.Find(propertyName)
                .With(x => x.Collection.ToArray()) ?? EmptyArray<IModelItem>.Instance;
        }
        internal static void HideRibbonContainerElements(DiagramDesignerControl designer, string[] hidingElementsNames) {
            HideRibbonItemsCore(designer, hidingElementsNames);
        }
        internal static void HideRibbonItems(DiagramDesignerControl designer, string[] hidingItemsNames) {
            // Besides being hidden, each item loses its key gesture, so a hidden command keeps no
            // keyboard shortcut.
            Func<string, IControllerAction>[] getAdditionalActions = new Func<string, IControllerAction>[] { (itemName) => new UpdateAction() { ElementName = itemName, Property = BarItem.KeyGestureProperty, Value = null } };
            HideRibbonItemsCore(designer, hidingItemsNames, getAdditionalActions);
        }
        internal static void HideRibbonItemsCore(DiagramDesignerControl designer, string[] hidingItemsNames, Func<string, IControllerAction>[] getAdditionalActions = null) {
            UpdateRibbonItemsCore(designer, (ribbon, behavior) => {
                foreach (string itemName in hidingItemsNames) {
                    behavior.Actions.Add(new UpdateAction() { ElementName = itemName, PropertyName = BarItem.IsVisibleProperty.Name, Value = false });
                    // getAdditionalActions is optional; when present, each factory adds one more
                    // action per item name, right after the hide action.
                    getAdditionalActions.Do(additionalActions => additionalActions.ForEach(additionalAction => behavior.Actions.Add(additionalAction(itemName))));
                }
            });
        }
        internal static void MoveTemplateDesignerRibbonItems(DiagramDesignerControl designer) {
            UpdateRibbonItemsCore(designer, (ribbon, behavior) => {
                List<RibbonPage> pages = ribbon.SelfCategories.SelectMany(x => x.Pages).ToList();
                IElementRegistratorService service = BarNameScope.GetService<IElementRegistratorService>(ribbon);
                // Groups are moved directly in the ribbon object model. ToList takes a snapshot
                // first, because removing and adding groups would otherwise change the sequence
                // being enumerated.
                foreach (var group in pages.SelectMany(x => x.Groups).Where(x => TemplateDiagramDesigner.MovingRibbonGroupMap.ContainsKey(x.Name)).ToList()) {
                    group.Page.Groups.Remove(group);
                    var page = pages.Find(x => object.Equals(x.Name, TemplateDiagramDesigner.MovingRibbonGroupMap[group.Name]));
                    page.Groups.Add(group);
                }
                foreach (string itemName in TemplateDiagramDesigner.MovingRibbonItemMap.Keys) {
                    // Single needs exactly one registered item with this name and throws
                    // otherwise. Each moved item is removed with its links and then inserted at
                    // the front of its target container.
                    var element = service.GetElements<BarItem>(itemName).Single();
                    behavior.Actions.Add(new RemoveBarItemAndLinkAction() { ItemName = itemName });
                    behavior.Actions.Add(new InsertAction() { Element = element, ContainerName = TemplateDiagramDesigner.MovingRibbonItemMap[itemName], Index = 0 });
                    // Items listed in UpdateRibbonItemMap also get string property values set
                    // after the move, as name and value pairs.
                    if (TemplateDiagramDesigner.UpdateRibbonItemMap.ContainsKey(itemName))
                        foreach (Tuple<string, string> property in TemplateDiagramDesigner.UpdateRibbonItemMap[itemName])
                            behavior.Actions.Add(new UpdateAction() { ElementName = itemName, PropertyName = property.Item1, Value = property.Item2 });
                }
            });
        }
        internal static void AddCustomRibbonItems(DiagramDesignerControl designer, CustomRibbonItemsInfo customRibbonItemsInfo) {
            UpdateRibbonItemsCore(designer, (ribbon, behavior) => {
                // Group actions are queued before item actions and run in that order, so an item's
                // container name can refer to a group created here.
                foreach (var group in customRibbonItemsInfo.GroupInfo)
                {
                    RibbonPageGroup ribbonPageGroup = new RibbonPageGroup() { Caption = group.Caption, Name = group.Name};
                    CollectionAction.SetContainerName(ribbonPageGroup, group.ContainerName);
                    behavior.Actions.Add(ribbonPageGroup);
                }
                foreach (var itemInfo in customRibbonItemsInfo.ItemInfo) {
                    BarButtonItem item = new BarButtonItem() { Name = itemInfo.Name, Content = itemInfo.Caption };
                    SuperTip superTip = new SuperTip();
                    superTip.Items.Add(new SuperTipHeaderItem() { Content = itemInfo.ToolTipCaption });
                    superTip.Items.Add(new SuperTipItem() { Content = itemInfo.ToolTipDescription });
                    item.SuperTip = superTip;
                    item.Glyph = (ImageSource)new DiagramSvgImageExtension() { Path = itemInfo.GlyphPath }.ProvideValue(null);
                    // Enum.Parse throws if the style string does not name a RibbonItemStyles
                    // value.
                    item.RibbonStyle = (RibbonItemStyles)Enum.Parse(typeof(RibbonItemStyles), itemInfo.RibbonItemStyle);
                    item.Command = new DelegateCommand(() => itemInfo.Command());
                    CollectionAction.SetContainerName(item, itemInfo.ContainerName);
                    behavior.Actions.Add(item);
                }
            });
        }
        /// <summary>
        /// Collects actions through the callback, then runs them all between BeginInit and EndInit
        /// so the ribbon applies them as one batch. Without a ribbon, nothing is done.
        /// </summary>
        private static void UpdateRibbonItemsCore(DiagramDesignerControl designer, Action<DiagramRibbonControl, ControllerBehavior> updateRibbon) {
            DiagramRibbonControl ribbon = GetRibbon(designer);
            if (ribbon == null)
                return;
            ControllerBehavior behavior = new ControllerBehavior();
            behavior.Attach(ribbon);
            updateRibbon(ribbon, behavior);
            ribbon.BeginInit();
            behavior.Actions.ForEach(x => x.Execute(null));
            ribbon.EndInit();
        }
        static DiagramRibbonControl GetRibbon(DiagramDesignerControl designer) {
            return designer.With(x => x.GetRibbon());
        }
        /// <summary>
        /// Returns one of three results. Clear Binding returns null, which removes the binding. OK
        /// returns the binding built by the view model. Cancel, or no command at all, returns the
        /// existing content binding unchanged.
        /// </summary>
        internal static DiagramBinding ShowBindingEditorDialog(IDiagramItem item) {
            var diagramControl = (DiagramControl)item.GetRootDiagram();
            var viewModel = TemplateDiagramDesigner.InitBindingEditorViewModel(item);
            var oldValue = TemplateDiagramDesigner.GetContentBinding(item);
            UICommand result = null;
            var clearReferenceCommand = new UICommand()
            {
                Tag = "ClearBinding",
                Caption = "Clear Binding"
            };
            var bindingEditorDialogCommands = clearReferenceCommand.Yield()
                .Concat(UICommand.GenerateFromMessageButton(MessageButton.OKCancel, new DefaultMessageButtonLocalizer()));
            // The dialog service uses the binding-editor template taken from the diagram's theme
            // resources, and result is set only inside this callback.
            AssignableServiceHelper2<DiagramControl, DialogService>.DoServiceAction(diagramControl, diagramControl.FindResourceByThemeKey<BindingEditorThemeKeysExtension, BindingEditorThemeKeys, DataTemplate>(BindingEditorThemeKeys.DialogServiceTemplate), service => {
                result = ((IDialogService)service).ShowDialog(bindingEditorDialogCommands, DiagramControlLocalizer.GetString(DiagramControlStringId.SRBindingEditor), viewModel);
            });
            if (result == clearReferenceCommand)
                return null;
            if (result != null && !result.IsCancel)
                return viewModel.GetBinding();
            return oldValue;
        }
    }
}
