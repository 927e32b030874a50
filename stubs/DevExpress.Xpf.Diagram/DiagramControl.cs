// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramControl.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramControl : Control, IDiagramControl {
		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(DiagramTheme), typeof(DiagramControl), new PropertyMetadata(null));
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DiagramControl), new PropertyMetadata(null));
		public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(Size), typeof(DiagramControl), new PropertyMetadata(new Size(800, 600)));
		public static readonly DependencyProperty PageMarginProperty = DependencyProperty.Register("PageMargin", typeof(Thickness), typeof(DiagramControl), new PropertyMetadata(new Thickness()));
		public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(double), typeof(DiagramControl), new PropertyMetadata(1d, (d, e) => ((DiagramControl)d).ZoomFactorChanged?.Invoke(d, new DiagramZoomFactorChangedEventArgs((double)e.OldValue, (double)e.NewValue))));
		public static readonly DependencyProperty DiagramProperty = DependencyProperty.RegisterAttached("Diagram", typeof(DiagramControl), typeof(DiagramControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		readonly List<DiagramItem> selectedItems = new List<DiagramItem>();
		internal LayersHost layersHost;
		DiagramController controller;
		public DiagramControl() {
			RootItem = new DiagramRoot(this);
		}
		public DiagramTheme Theme { get { return (DiagramTheme)GetValue(ThemeProperty); } set { SetValue(ThemeProperty, value); } }
		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public Size PageSize { get { return (Size)GetValue(PageSizeProperty); } set { SetValue(PageSizeProperty, value); } }
		public Thickness PageMargin { get { return (Thickness)GetValue(PageMarginProperty); } set { SetValue(PageMarginProperty, value); } }
		public double ZoomFactor { get { return (double)GetValue(ZoomFactorProperty); } set { SetValue(ZoomFactorProperty, value); } }
		/// <summary>
		/// AllowZoom is a plain property in this stub, so it cannot be a binding target as the real
		/// control's dependency property can, and nothing here reads it, so zooming is never
		/// blocked.
		/// </summary>
		public bool AllowZoom { get; set; } = true;
		public DataTemplate BackgroundTemplate { get; set; }
		public DataTemplate DiagramPageBackgroundTemplate { get; set; }
		public DataTemplateSelector DiagramPageBackgroundTemplateSelector { get; set; }
		public DataTemplate PrintPageBackgroundTemplate { get; set; }
		public DataTemplateSelector PrintPageBackgroundTemplateSelector { get; set; }
		public PrintExportMode PrintExportMode { get; set; }
		public static readonly DependencyProperty DrawingContextProperty = DependencyProperty.RegisterAttached("DrawingContext", typeof(DiagramDrawingContext), typeof(DiagramControl), new FrameworkPropertyMetadata(DiagramDrawingContext.Normal, FrameworkPropertyMetadataOptions.Inherits));
		public static void SetDrawingContext(DependencyObject d, DiagramDrawingContext value) {
			d.SetValue(DrawingContextProperty, value);
		}
		public static DiagramDrawingContext GetDrawingContext(DependencyObject d) {
			return (DiagramDrawingContext)d.GetValue(DrawingContextProperty);
		}
		readonly List<UIElement> advancedItems = new List<UIElement>();
		public IEnumerable<UIElement> AdvancedItems { get { return advancedItems; } }
		public void AddAdvancedItem(UIElement item) {
			advancedItems.Add(item);
		}
		public void RemoveAdvancedItem(UIElement item) {
			advancedItems.Remove(item);
		}
		Rect ItemsBounds {
			get {
				var items = Items.SelectMany(x => x.GetSelfAndChildren()).ToArray();
				if(items.Length == 0)
					return new Rect(PageSize);
				var bounds = Rect.Empty;
				foreach(var item in items)
					bounds.Union(new Rect(item.Position, item.RenderSize));
				return bounds;
			}
		}
		public Rect GetActualPanZoomBounds() {
			var bounds = ItemsBounds;
			bounds.Union(Controller.ActualPageBounds);
			return bounds;
		}
		public Rect GetActualExportBounds() {
			return ItemsBounds;
		}
		public Rect GetActualPrintBounds(ThicknessInfo pageMargin) {
			return PrintExportMode == PrintExportMode.Content ? ItemsBounds : Controller.ActualPageBounds;
		}
		public Rect GetBackgroundPrintBounds(ThicknessInfo pageMargin) {
			return MathHelper.InflateRect(GetActualPrintBounds(pageMargin), pageMargin);
		}
		readonly List<UIElement> adorners = new List<UIElement>();
		public IEnumerable<UIElement> Adorners { get { return adorners; } }
		public TInterface CreateAdornerEx<TAdorner, TInterface>(TAdorner adorner) where TAdorner : UIElement, TInterface {
			adorners.Add(adorner);
			return adorner;
		}
		public TResource FindResourceByThemeKey<TExtension, TKey, TResource>(TKey key) where TExtension : DevExpress.Xpf.Utils.Themes.ThemeKeyExtensionBase<TKey>, new() where TResource : class {
			return TryFindResource(new TExtension { ResourceKey = key }) as TResource;
		}
		public object LayoutSettings { get; set; }
		public DiagramTool ActiveTool { get; set; }
		public SelectionToolsModel SelectionToolsModel { get; } = new SelectionToolsModel();
		DiagramCommands commands;
		public DiagramCommands Commands { get { return commands ?? (commands = new DiagramCommands(this)); } }
		public DiagramRoot RootItem { get; private set; }
		public DiagramItemCollection Items { get { return RootItem.Items; } }
		public DiagramController Controller { get { return controller ?? (controller = CreateController()); } }
		protected virtual DiagramController CreateController() {
			return new DiagramController(this);
		}
		public IList<DiagramItem> SelectedItems { get { return selectedItems.AsReadOnly(); } }
		IEnumerable<IDiagramItem> IDiagramControl.SelectedItems { get { return selectedItems; } }
		public DiagramItem PrimarySelection { get { return selectedItems.FirstOrDefault(); } }
		public void SelectItems(IEnumerable<DiagramItem> items) {
			selectedItems.Clear();
			selectedItems.AddRange(items);
			SelectionChanged?.Invoke(this, new DiagramSelectionChangedEventArgs());
		}
		public void UnselectItem(DiagramItem item) {
			if(selectedItems.Remove(item))
				SelectionChanged?.Invoke(this, new DiagramSelectionChangedEventArgs());
		}
		public void ClearSelection() {
			SelectItems(Enumerable.Empty<DiagramItem>());
		}
		public void RegisterRoutingStrategy(ConnectorType connectorType, DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy strategy) {
			Controller.RegisterRoutingStrategy(connectorType, strategy);
		}
		public Point ScrollOffset { get; private set; }
		/// <summary>
		/// This stub only records the point as ScrollOffset and ignores both alignments, while the
		/// real control scrolls the view so that the point sits at the given alignment.
		/// </summary>
		public void ScrollToPoint(Point point, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment) {
			ScrollOffset = point;
		}
		/// <summary>
		/// This returns no actions, so no default items appear, unlike the real control, which
		/// supplies its standard context menu commands here.
		/// </summary>
		protected virtual IEnumerable<DevExpress.Xpf.Bars.IBarManagerControllerAction> CreateContextMenu() {
			return Enumerable.Empty<DevExpress.Xpf.Bars.IBarManagerControllerAction>();
		}
		protected virtual IEnumerable<DevExpress.Xpf.Bars.IBarManagerControllerAction> CreateContextToolBar() {
			return Enumerable.Empty<DevExpress.Xpf.Bars.IBarManagerControllerAction>();
		}
		protected virtual void OnCustomItemDrag(DiagramCustomItemDragEventArgs e) {
			CustomItemDrag?.Invoke(this, e);
		}
		protected virtual void OnCustomItemGiveFeedback(DiagramCustomItemGiveFeedbackEventArgs e) {
			CustomItemGiveFeedback?.Invoke(this, e);
		}
		protected virtual void OnCustomItemDragResult(DiagramCustomItemDragResultEventArgs e) {
			CustomItemDragResult?.Invoke(this, e);
		}
		protected virtual void OnShowingEditor(DiagramShowingEditorEventArgs e) {
			ShowingEditor?.Invoke(this, e);
		}
		public bool ShowEditor() {
			return PrimarySelection != null && ShowEditor(PrimarySelection);
		}
		public bool ShowEditor(DiagramItem item) {
			var e = new DiagramShowingEditorEventArgs(item);
			OnShowingEditor(e);
			return !e.Cancel;
		}
		/// <summary>
		/// ShowingOpenImageDialog is declared but never raised in this stub.
		/// </summary>
		public event EventHandler<DiagramShowingOpenImageDialogEventArgs> ShowingOpenImageDialog;
		public event EventHandler<DiagramCustomItemDragEventArgs> CustomItemDrag;
		public event EventHandler<DiagramCustomItemGiveFeedbackEventArgs> CustomItemGiveFeedback;
		public event EventHandler<DiagramCustomItemDragResultEventArgs> CustomItemDragResult;
		public T GetFirstItemIfAllValuesEqual<T>(Func<T, T, bool> comparer) where T : class {
			var items = SelectedItems.OfType<T>().ToArray();
			return items.Length > 0 && items.All(x => comparer(items[0], x)) ? items[0] : null;
		}
		public static DiagramControl GetDiagram(DependencyObject d) {
			return (DiagramControl)d.GetValue(DiagramProperty);
		}
		public static void SetDiagram(DependencyObject d, DiagramControl value) {
			d.SetValue(DiagramProperty, value);
		}
		internal Window AttachedWindow { get; private set; }
		public void AttachToWindow() {
			AttachedWindow = Window.GetWindow(this);
		}
		public void DetachFromWindow() {
			AttachedWindow = null;
		}
		public event EventHandler<DiagramSelectionChangedEventArgs> SelectionChanged;
		public event EventHandler<DiagramZoomFactorChangedEventArgs> ZoomFactorChanged;
		public event EventHandler<DiagramCanvasBoundsChangedEventArgs> CanvasBoundsChanged;
		public event EventHandler<DiagramCustomLoadImageEventArgs> CustomLoadImage;
		public event EventHandler<DiagramDocumentLoadedEventArgs> DocumentLoaded;
		public event EventHandler<DiagramShowingEditorEventArgs> ShowingEditor;
		/// <summary>
		/// This stub never raises any of the events from here to the end of the class, while the
		/// real control raises them, for example ItemsChanged when items are added, removed or
		/// changed.
		/// </summary>
		public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;
		public event EventHandler<DiagramAddingNewItemEventArgs> AddingNewItem;
		public event EventHandler<DiagramBeforeAddItemsEventArgs> BeforeAddItems;
		public event EventHandler<DiagramItemsDeletingInternalEventArgs> ItemsDeletingInternal;
		public event EventHandler<DiagramCustomItemAdornersEventArgs> CustomItemAdorners;
		public event EventHandler<DiagramCustomMouseMoveFeedbackEventArgs> CustomMouseMoveFeedback;
		public event EventHandler<DiagramContainerShowHeaderChangedEventArgs> ContainerShowHeaderChanged;
		public event EventHandler<DiagramHasChangesChangedInternalEventArgs> HasChangesChangedInternal;
		public event EventHandler<DiagramCustomGetCollapseButtonStateEventArgs> CustomGetCollapseButtonState;
		public event EventHandler<DiagramSubordinatesHidingEventArgs> SubordinatesHiding;
		public event EventHandler<DiagramSubordinatesHiddenInternalEventArgs> SubordinatesHiddenInternal;
		public event EventHandler<DiagramSubordinatesShowingInternalEventArgs> SubordinatesShowingInternal;
		public event EventHandler<DiagramSubordinatesShownInternalEventArgs> SubordinatesShownInternal;
		public event EventHandler<DiagramQueryConnectionPointsInternalEventArgs> QueryConnectionPointsInternal;
		public event EventHandler<DiagramConnectionChangingInternalEventArgs> ConnectionChangingInternal;
		public event EventHandler<DiagramConnectionChangedInternalEventArgs> ConnectionChangedInternal;
		public event EventHandler<DiagramCloneItemsEventArgs> CloneItems;
		public event EventHandler<DiagramCustomGetEditableItemPropertiesCacheKeyEventArgs> CustomGetEditableItemPropertiesCacheKey;
		public event EventHandler<DiagramCustomGetSerializableItemPropertiesEventArgs> CustomGetSerializableItemProperties;
		public event EventHandler<DiagramCustomGetEditableItemPropertiesEventArgs> CustomGetEditableItemProperties;
	}

	public class DiagramSelectionChangedEventArgs : EventArgs {
	}

	public class DiagramShowingOpenImageDialogEventArgs : CancelEventArgs {
		public object ImageSourceToOpen { get; set; }
	}

	public class DiagramCustomItemDragEventArgs : EventArgs {
		public DiagramCustomItemDragEventArgs(IList<DiagramItem> items) {
			Items = items;
		}
		public IList<DiagramItem> Items { get; private set; }
		public DragDropEffects Result { get; set; }
		public bool Handled { get; set; }
	}

	public class DiagramCustomItemGiveFeedbackEventArgs : EventArgs {
		public DiagramCustomItemGiveFeedbackEventArgs(IList<DiagramItem> items, DragDropEffects effects) {
			Items = items;
			Effects = effects;
		}
		public IList<DiagramItem> Items { get; private set; }
		public DragDropEffects Effects { get; private set; }
		public DragDropCursor Cursor { get; set; }
	}

	public class DiagramCustomItemDragResultEventArgs : EventArgs {
		public DiagramCustomItemDragResultEventArgs(IList<DiagramItem> items, DragDropEffects result, bool canceled) {
			Items = items;
			Result = result;
			Canceled = canceled;
		}
		public IList<DiagramItem> Items { get; private set; }
		public DragDropEffects Result { get; private set; }
		public bool Canceled { get; private set; }
	}

	public enum DragDropCursor {
		Default,
		Remove
	}

	public class DiagramZoomFactorChangedEventArgs : EventArgs {
		public DiagramZoomFactorChangedEventArgs(double oldValue, double newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}
		public double OldValue { get; private set; }
		public double NewValue { get; private set; }
	}

	public class DiagramCanvasBoundsChangedEventArgs : EventArgs {
	}

	public class DiagramCustomLoadImageEventArgs : EventArgs, IDiagramCustomLoadImageEventArgs {
		public DiagramCustomLoadImageEventArgs(object imageData) {
			ImageData = imageData;
		}
		public object ImageData { get; private set; }
		public object ImageSource { get; set; }
	}

	public class DiagramDocumentLoadedEventArgs : EventArgs, IDiagramDocumentLoadedEventArgs {
	}

	public class DiagramShowingEditorEventArgs : EventArgs, IDiagramShowingEditorEventArgs {
		public DiagramShowingEditorEventArgs(DiagramItem item) {
			Item = item;
		}
		public DiagramItem Item { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// This class is empty here, while the real arguments carry the changed item and the kind of
	/// change; the other empty argument classes below likewise lack the real ones' members.
	/// </summary>
	public class DiagramItemsChangedEventArgs : EventArgs, IDiagramItemsChangedEventArgs {
	}

	public class DiagramAddingNewItemEventArgs : EventArgs, IDiagramAddingNewItemEventArgs {
	}

	public class DiagramBeforeAddItemsEventArgs : EventArgs, IDiagramBeforeAddItemsEventArgs {
	}

	public class DiagramItemsDeletingInternalEventArgs : EventArgs, IDiagramItemsDeletingInternalEventArgs {
	}

	public class DiagramCustomItemAdornersEventArgs : EventArgs, IDiagramCustomItemAdornersEventArgs {
	}

	public class DiagramCustomMouseMoveFeedbackEventArgs : EventArgs, IDiagramCustomMouseMoveFeedbackEventArgs {
	}

	public class DiagramContainerShowHeaderChangedEventArgs : EventArgs, IDiagramContainerShowHeaderChangedEventArgs {
	}

	public class DiagramHasChangesChangedInternalEventArgs : EventArgs, IDiagramHasChangesChangedInternalEventArgs {
	}

	public class DiagramCustomGetCollapseButtonStateEventArgs : EventArgs, IDiagramCustomGetCollapseButtonStateEventArgs {
	}

	public class DiagramSubordinatesHidingEventArgs : EventArgs, IDiagramSubordinatesHidingEventArgs {
	}

	public class DiagramSubordinatesHiddenInternalEventArgs : EventArgs, IDiagramSubordinatesHiddenInternalEventArgs {
	}

	public class DiagramSubordinatesShowingInternalEventArgs : EventArgs, IDiagramSubordinatesShowingInternalEventArgs {
	}

	public class DiagramSubordinatesShownInternalEventArgs : EventArgs, IDiagramSubordinatesShownInternalEventArgs {
	}

	public class DiagramQueryConnectionPointsInternalEventArgs : EventArgs, IDiagramQueryConnectionPointsInternalEventArgs {
	}

	public class DiagramConnectionChangingInternalEventArgs : EventArgs, IDiagramConnectionChangingInternalEventArgs {
	}

	public class DiagramConnectionChangedInternalEventArgs : EventArgs, IDiagramConnectionChangedInternalEventArgs {
	}

	public class DiagramCloneItemsEventArgs : EventArgs, IDiagramCloneItemsEventArgs {
	}

	public class DiagramCustomGetEditableItemPropertiesCacheKeyEventArgs : EventArgs, IDiagramCustomGetEditableItemPropertiesCacheKeyEventArgs {
	}
}
