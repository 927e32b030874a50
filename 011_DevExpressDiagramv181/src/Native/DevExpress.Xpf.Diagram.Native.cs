/*
 * Renders a diagram control's page backgrounds and top-level items into a DrawingVisual, which is
 * then turned into a bitmap, sent to a print dialog through a document paginator, or written into
 * an in-memory XPS package. Every rendering path goes through CreateDrawingVisual. It forces
 * layout, shifts the requested bounds to the origin, and then draws the page background, an
 * optional caller background, a temporary background control and the items, replaying each item's
 * visual tree. Printing first builds a PrintTicket whose media size and orientation follow the
 * diagram page size. The namespace also holds a display-text provider for anchor side editors and
 * an adorner that exposes a read-only binding indicator state.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Linq.Expressions;
using System.Printing;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Localization;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Diagram;
using DevExpress.Xpf.Diagram.Native;
using DevExpress.Xpf.Diagram.Themes;
using Duplex = System.Drawing.Printing.Duplex;
using Point = System.Windows.Point;

namespace DevExpress.Xpf.Diagram.Native {
	public static class DiagramExportExtensions {
		[SecuritySafeCritical]
		static PrintTicket CreatePrintTicket(Size diagramPageSize, PrintQueue printQueue) {
			// The size is made portrait: the shorter side becomes the width and the longer the
			// height, each rounded up. For example, 1100.4 x 850 becomes 850 x 1101; orientation
			// is set separately below.
			Size realPageSize = new Size(Math.Ceiling(Math.Min(diagramPageSize.Width, diagramPageSize.Height)), Math.Ceiling(Math.Max(diagramPageSize.Width, diagramPageSize.Height)));
			var paperKind = PaperSizeCalculator.CalculatePaperKind(realPageSize);
			// If no paper kind matches the portrait size, the swapped size is tried as well.
			if(paperKind == null)
				paperKind = PaperSizeCalculator.CalculatePaperKind(new Size(realPageSize.Height, realPageSize.Width));
			PrintTicket printTicket = new PrintTicket();
			// When neither lookup matched, GetValueOrDefault yields the enum's default value, and
			// its media size name is used.
			var pageMediaSizeName = paperKind.GetValueOrDefault().ToPageMediaSizeName();
			// The queue's own media size with that name is preferred; only when the queue lists
			// none is a new one built from the normalized size.
			printTicket.PageMediaSize = printQueue.GetPrintCapabilities().PageMediaSizeCapability.AsQueryable().Where(x => x.PageMediaSizeName == pageMediaSizeName).FirstOrDefault() ?? new System.Printing.PageMediaSize(pageMediaSizeName, realPageSize.Width, realPageSize.Height);
			printTicket.PageOrientation = diagramPageSize.Width > diagramPageSize.Height ? PageOrientation.Landscape : PageOrientation.Portrait;
			// Merging onto the queue's user ticket keeps its other settings, and the validated
			// ticket reflects what the queue accepts.
			System.Printing.ValidationResult printTicketValidationResult = printQueue.MergeAndValidatePrintTicket(printQueue.UserPrintTicket, printTicket);
			return printTicketValidationResult.ValidatedPrintTicket;
		}
		public static BitmapSource CreateBitmapSource(this DiagramControl diagram, double dpi, double scale) {
			return diagram.CreateBitmapSource(diagram.GetActualExportBounds(), dpi, scale);
		}
		public static BitmapSource CreateBitmapSource(this DiagramControl diagram, Rect bounds, double dpi, double scale) {
			DrawingVisual drawingVisual = diagram.CreateDrawingVisual(bounds, DiagramDrawingContext.ExportToImage);
			// The scale transform enlarges the drawing by the same factor that enlarges the bitmap
			// below, so the content fills the pixels.
			drawingVisual.Transform = new ScaleTransform(scale, scale);
			return drawingVisual.CreateBitmapSource(bounds.Size, dpi: dpi, scale: scale);
		}
		internal static BitmapSource CreateBitmapSource(this Visual visual, Size size, double dpi = 96, double scale = 1) {
			// This is the ratio of output pixels to device-independent units. For example, dpi 192
			// and scale 1.5 give 3, so a 100 x 50 size becomes a 300 x 150 bitmap.
			var rDpi = dpi * scale / 96.0f;
			int actualWidth = (int)Math.Round(size.Width * rDpi, MidpointRounding.AwayFromZero);
			int actualHeight = (int)Math.Round(size.Height * rDpi, MidpointRounding.AwayFromZero);
			var rtb = new RenderTargetBitmap(actualWidth, actualHeight, dpi, dpi, PixelFormats.Pbgra32);
			rtb.Render(visual);
			// A frozen bitmap is immutable and can be shared across threads; freezing is skipped
			// when the bitmap does not allow it.
			if(rtb.CanFreeze)
				rtb.Freeze();
			return rtb;
		}
		/// <summary>
		/// Replays a visual and its descendants into a drawing context. GetDrawing returns only the
		/// visual's own content, so offset, transform, clip, opacity and opacity mask are pushed by
		/// hand first.
		/// </summary>
		internal static void DrawVisual(this DrawingContext drawingContext, Visual visual) {
			var offset = VisualTreeHelper.GetOffset(visual);
			drawingContext.PushTransform(new TranslateTransform(offset.X, offset.Y));
			drawingContext.PushTransform(VisualTreeHelper.GetTransform(visual));
			drawingContext.PushClip(VisualTreeHelper.GetClip(visual));
			drawingContext.PushOpacity(VisualTreeHelper.GetOpacity(visual));
			drawingContext.PushOpacityMask(VisualTreeHelper.GetOpacityMask(visual));
			var drawingGroup = VisualTreeHelper.GetDrawing(visual);
			drawingContext.PushGuidelineSet(drawingGroup.With(x => x.GuidelineSet));
			drawingContext.DrawDrawing(drawingGroup);
			// Children are drawn while the parent's state is still pushed, so they inherit its
			// offset, transforms, clip and opacity.
			for(int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
				var childVisual = VisualTreeHelper.GetChild(visual, i) as Visual;
				if(childVisual != null)
					drawingContext.DrawVisual(childVisual);
			}
			// These six pops match the six pushes above; adding or removing a push without its pop
			// unbalances the context stack.
			drawingContext.Pop();
			drawingContext.Pop();
			drawingContext.Pop();
			drawingContext.Pop();
			drawingContext.Pop();
			drawingContext.Pop();
		}
		/// <summary>
		/// Passes the controller's actual page bounds as the background print bounds.
		/// </summary>
		internal static DrawingVisual CreateDrawingVisual(this DiagramControl diagram, Rect currentBounds, DiagramDrawingContext context, Action<DrawingContext, Rect> drawBackground = null) {
			return diagram.CreateDrawingVisual(currentBounds, context, diagram.Controller.ActualPageBounds, drawBackground);
		}
		internal static DrawingVisual CreateDrawingVisual(this DiagramControl diagram, Rect currentBounds, DiagramDrawingContext context, Rect backgroundPrintBounds, Action<DrawingContext, Rect> drawBackground = null) {
			// Layout is updated first so that item positions and sizes are current before the
			// items are collected.
			diagram.UpdateLayout();
			// Only parent items are kept because DrawVisual already recurses into children;
			// drawing nested items as well would paint them twice.
			var items = diagram.RootItem.Controller().GetItems(currentBounds).GetParentsOnly().Cast<DiagramItem>().ToArray();
			var drawingVisual = new DrawingVisual();
			using(DrawingContext drawingContext = drawingVisual.RenderOpen()) {
				// Maps the top-left of currentBounds to the origin. For example, with bounds at
				// (200, 100), an item at (250, 130) lands at (50, 30).
				drawingContext.PushTransform(new TranslateTransform(-currentBounds.X, -currentBounds.Y));
				// Layers are drawn in this order: page background, caller background, background
				// control, items. Each layer paints over the earlier ones.
				diagram.DrawPageBackground(drawingContext, context, currentBounds, backgroundPrintBounds);
				drawBackground.Do(x => x(drawingContext, currentBounds));
				diagram.GetBackgroundControl(context, backgroundPrintBounds).Do(drawingContext.DrawVisual);
				items.ForEach(drawingContext.DrawVisual);
				drawingContext.Pop();
			}
			return drawingVisual;
		}
		/// <summary>
		/// Picks bounds and clip by context. For Print, a print page background fills
		/// currentBounds, then the page background covers the actual page bounds, clipped to
		/// backgroundPrintBounds. For image export in Content mode, the page bounds are clipped to
		/// currentBounds. Otherwise currentBounds is drawn unclipped.
		/// </summary>
		static void DrawPageBackground(this DiagramControl diagram, DrawingContext drawingContext, DiagramDrawingContext context, Rect currentBounds, Rect backgroundPrintBounds) {
			Rect actualPageBounds = diagram.Controller.ActualPageBounds;
			bool isExpandableCanvasMode = context == DiagramDrawingContext.ExportToImage && diagram.PrintExportMode == PrintExportMode.Content;
			Nullable<Rect> clippingBounds = isExpandableCanvasMode ? (Rect?)currentBounds : null;
			if(context == DiagramDrawingContext.Print) {
				drawingContext.DrawBackground(diagram, currentBounds, DiagramControlThemeKeys.PrintPageBackground);
				clippingBounds = backgroundPrintBounds;
			}
			diagram.DrawBackgroundWithClipping(drawingContext, context == DiagramDrawingContext.Print || isExpandableCanvasMode ? actualPageBounds : currentBounds, clippingBounds);
		}
		/// <summary>
		/// The clip is pushed only when clippingBounds is given and popped only in that case, which
		/// keeps the context stack balanced.
		/// </summary>
		internal static void DrawBackgroundWithClipping(this DiagramControl diagram, DrawingContext drawingContext, Rect drawingBounds, Nullable<Rect> clippingBounds = null, Action<Rect> drawBackground = null) {
			Action drawBackgroundAction = () => {
				diagram.DrawBackground(drawingContext, drawingBounds);
				drawBackground.Do(x => x(drawingBounds));
			};
			if(clippingBounds != null) {
				drawingContext.PushClip(new RectangleGeometry(clippingBounds.Value));
			}
			drawBackgroundAction();
			if(clippingBounds != null) {
				drawingContext.Pop();
			}
		}
		static void DrawBackground(this DiagramControl diagram, DrawingContext drawingContext, Rect bounds, DiagramControlThemeKeys themeKey = DiagramControlThemeKeys.PageBackground) {
			drawingContext.DrawRectangle(diagram.GetPageBackgroundBrush(themeKey), null, bounds);
		}
		static Brush GetPageBackgroundBrush(this DiagramControl diagram, DiagramControlThemeKeys themeKey) {
			return diagram.FindResourceByThemeKey<DiagramControlThemeKeysExtension, DiagramControlThemeKeys, Brush>(themeKey);
		}
		/// <summary>
		/// Builds a temporary background control sized to the actual page bounds. It is attached to
		/// the diagram only long enough to measure, arrange and lay out, then removed and returned
		/// so its visual tree can be replayed.
		/// </summary>
		internal static UIElement GetBackgroundControl(this DiagramControl diagram, DiagramDrawingContext context, Rect backgroundPrintBounds) {
			Rect actualPageBounds = diagram.Controller.ActualPageBounds;
			// ZoomFactor 1 and an items offset at the page location make the control render in
			// diagram units rather than at the current view zoom.
			PagesBackgroundControl backgroundControl = new PagesBackgroundControl() {
				Diagram = diagram,
				BackgroundTemplate = diagram.BackgroundTemplate,
				PageBackgroundTemplate = diagram.DiagramPageBackgroundTemplate,
				PageBackgroundTemplateSelector = diagram.DiagramPageBackgroundTemplateSelector,
				ZoomFactor = 1,
				ItemsOffset = actualPageBounds.Location,
				Width = actualPageBounds.Width,
				Height = actualPageBounds.Height,
			};
			DiagramControl.SetDrawingContext(backgroundControl, context);
			DiagramControl.SetDiagram(backgroundControl, diagram);
			backgroundControl.UpdateBackgroundInfo();
			backgroundControl.UpdatePagesInfo();
			diagram.AddAdvancedItem(backgroundControl);
			backgroundControl.Measure(actualPageBounds.Size);
			backgroundControl.Arrange(backgroundPrintBounds);
			backgroundControl.UpdateItemsTransform();
			backgroundControl.UpdateLayout();
			diagram.RemoveAdvancedItem(backgroundControl);
			return backgroundControl;
		}
		internal static BitmapEncoder GetEncoder(DiagramExportFormat exportFormat) {
			switch(exportFormat) {
				case DiagramExportFormat.PNG:
					return new PngBitmapEncoder();
				case DiagramExportFormat.JPEG:
					return new JpegBitmapEncoder();
				case DiagramExportFormat.BMP:
					return new BmpBitmapEncoder();
				case DiagramExportFormat.GIF:
					return new GifBitmapEncoder();
			}
			// Any format other than these four throws.
			throw new NotSupportedException();
		}
		public static void PrintDiagram(this DiagramControl diagram) {
			diagram.PrintDiagram(diagram.PageSize, diagram.PageMargin);
		}
		/// <summary>
		/// Prints only if the user confirms the dialog. The printable area reported by the dialog
		/// sets the paginator's page size.
		/// </summary>
		internal static void PrintDiagram(this DiagramControl diagram, Size pageSize, Thickness margin) {
			PrintDialog printDialog = diagram.CreatePrintDialog(pageSize);
			if(printDialog.ShowDialog() == true) {
				Size printableSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
				DiagramDocumentPaginator paginator = new DiagramDocumentPaginator(diagram, printableSize, margin);
				// The page range is applied only when the user selected specific pages; otherwise
				// the paginator keeps its default range.
				if(printDialog.PageRangeSelection == PageRangeSelection.UserPages) {
					paginator.SetPageRange(printDialog.PageRange.PageFrom, printDialog.PageRange.PageTo); 
				}
				printDialog.PrintDocument(paginator, "Document"); 
			}			
		}
		public static void QuickPrintDiagram(this DiagramControl diagram) {
			diagram.QuickPrintDiagram(diagram.PageSize, diagram.PageMargin);
		}
		/// <summary>
		/// Same as PrintDiagram except that no dialog is shown, so the dialog's default queue and
		/// the generated ticket are used directly.
		/// </summary>
		internal static void QuickPrintDiagram(this DiagramControl diagram, Size pageSize, Thickness margin) {
			PrintDialog printDialog = diagram.CreatePrintDialog(pageSize);
			Size printableSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
			DiagramDocumentPaginator paginator = new DiagramDocumentPaginator(diagram, printableSize, margin);
			printDialog.PrintDocument(paginator, "Document"); 
		}
		[SecuritySafeCritical]
		static PrintDialog CreatePrintDialog(this DiagramControl diagram) {
			return diagram.CreatePrintDialog(diagram.PageSize);
		}
		[SecuritySafeCritical]
		static PrintDialog CreatePrintDialog(this DiagramControl diagram, Size pageSize) {
			PrintDialog printDialog = new PrintDialog();
			printDialog.UserPageRangeEnabled = true;
			printDialog.PrintTicket = CreatePrintTicket(pageSize, printDialog.PrintQueue);
			return printDialog;
		}
		/// <summary>
		/// Returns at once when the controller reports that printing is unavailable. Otherwise it
		/// opens a preview window through a window service, using a template found by theme key.
		/// </summary>
		public static void ShowPrintPreviewDiagram(this DiagramControl diagram) {
			if(!diagram.Controller.CanPrint)
				return;
			AssignableServiceHelper2<DiagramControl, IWindowService>.DoServiceAction(diagram, diagram.FindResourceByThemeKey<PrintPreviewControlThemeKeysExtension, PrintPreviewControlThemeKeys, DataTemplate>(PrintPreviewControlThemeKeys.WindowTemplate), windowService => {
				// For example, the title "Plan" gives "Plan - " followed by the localized window
				// title; an empty title drops the separator.
				windowService.Title = string.Format("{0}{1}{2}", diagram.Title, string.IsNullOrEmpty(diagram.Title) ? "" : " - ", DiagramControlLocalizer.GetString(DiagramControlStringId.PrintWindowTitle));
				windowService.Show(diagram);
			});
		}
		/// <summary>
		/// The print dialog is never shown here; it only supplies the printable area for the ticket
		/// built from the diagram PageSize. No margin is passed to the paginator.
		/// </summary>
		internal static DiagramDocumentPaginator CreatePaginator(this DiagramControl diagram) {
			PrintDialog printDialog = diagram.CreatePrintDialog();
			Size printableSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
			return new DiagramDocumentPaginator(diagram, printableSize);
		}
		public const string XpsUriString = "memorystream://diagram.xps";
		[SecuritySafeCritical]
		public static XpsDocument CreateXpsDocument(this DiagramControl diagram) {
			DiagramDocumentPaginator paginator = diagram.CreatePaginator();
			MemoryStream ms = new MemoryStream();
			Package container = Package.Open(ms, FileMode.Create, FileAccess.ReadWrite);
			XpsDocument document = new XpsDocument(container);
			Uri uri = new Uri(XpsUriString);
			document.Uri = uri; 
			PackageStore.AddPackage(uri, container);
			XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);
			writer.Write(paginator);
			return document;
		}
	}
}
namespace DevExpress.Xpf.Diagram.Native {
	public class AnchorsEditorDisplayTextProvider : MarkupExtension, DevExpress.Xpf.Editors.IDisplayTextProvider {
		public bool? GetDisplayText(string originalDisplayText, object value, out string displayText) {
			// Shows "None" or "All" when the selected sides combine to exactly that value;
			// otherwise it keeps the original text. The method always returns true.
			displayText = IsEqual(value, Sides.None) ? Sides.None.ToString() : (IsEqual(value, Sides.All) ? Sides.All.ToString() : originalDisplayText);
			return true;
		}
		bool IsEqual(object value, Sides sides) {
			System.Collections.IEnumerable values = value as System.Collections.IEnumerable;
			// Strings are excluded explicitly because a string is itself an enumerable of
			// characters.
			if(value is string || values == null)
				return false;
			// Each element must be a Sides value or Cast throws. The combined result of Aggregate
			// is compared with the target value.
			return values.Cast<Sides>().Aggregate() == sides;
		}
		/// <summary>
		/// Returns itself, so the provider can be used directly as a XAML markup extension.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
namespace DevExpress.Xpf.Diagram.Native {
	[TemplatePart(Name = PART_Indicator, Type = typeof(FrameworkElement))]
	public class BindingIndicatorAdorner : Control<BindingIndicatorAdorner>, IBindingIndicatorAdorner {
		const string PART_Indicator = "PART_Indicator";
		/// <summary>
		/// The read-only State property defaults to NotVisible and can be written only through its
		/// key.
		/// </summary>
		public static readonly DependencyProperty StateProperty;
		static readonly DependencyPropertyKey StatePropertyKey;
		static BindingIndicatorAdorner() {
			DependencyPropertyRegistrator<BindingIndicatorAdorner>.New()
				.RegisterReadOnly(x => x.State, out StatePropertyKey, out StateProperty, BindingIndicatorState.NotVisible);
		}
		public DiagramItem Item { get; private set; }
		public BindingIndicatorAdorner(DiagramItem item) {
			Item = item;
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Gives the indicator template part a factory for the edit-binding input element for
			// Item. If the part is missing or not a FrameworkElement, null is passed.
			DiagramInput.SetInputElementFactory(GetTemplateChild(PART_Indicator) as FrameworkElement, () => TemplateDiagramDesigner.CreateEditBindingInputElement(Item, DiagramDesignerUtils.ShowBindingEditorDialog)); 
		}
		/// <summary>
		/// Only stored; nothing in this class reads it.
		/// </summary>
		bool IBindingIndicatorAdorner.IsMouseOver { get; set; }
		/// <summary>
		/// Pushes the new state into the read-only State property so that anything bound to State
		/// sees the change.
		/// </summary>
		void IBindingIndicatorAdorner.Update(BindingIndicatorState state) {
			State = state;
		}
		public BindingIndicatorState State {
			get { return (BindingIndicatorState)GetValue(StateProperty); }
			private set { SetValue(StatePropertyKey, value); }
		}
	}
}
