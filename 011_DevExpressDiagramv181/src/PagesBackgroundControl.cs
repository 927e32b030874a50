/*
 * Computes read-only values that a template can bind to when drawing a diagram's page background:
 * a translate transform for the items, background info built from the diagram's page margin, and a
 * list of per-page info. Property-change callbacks and render-size changes keep them current. A
 * zoom change refreshes only the transform. An offset change refreshes the transform and the
 * pages. Page margin and size changes refresh the pages and the background. Setting Diagram has no
 * callback, so nothing is recomputed until one of those other triggers fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;

namespace DevExpress.Xpf.Diagram {
	/// <summary>
	/// Exposes the diagram page layout to templates; BackgroundInfo, PagesInfo and ItemsTransform
	/// have private setters and are only written by the Update methods below.
	/// </summary>
	public class PagesBackgroundControl : Control<PagesBackgroundControl> {
		public static readonly DependencyProperty ZoomFactorProperty;
		public static readonly DependencyProperty ItemsOffsetProperty;
		public static readonly DependencyProperty BackgroundTemplateProperty;
		public static readonly DependencyProperty PageBackgroundTemplateProperty;
		public static readonly DependencyProperty PageBackgroundTemplateSelectorProperty;
		public static readonly DependencyProperty DiagramProperty;
		public static readonly DependencyProperty PageMarginProperty;
		public static readonly DependencyProperty BackgroundInfoProperty;
		static readonly DependencyPropertyKey BackgroundInfoPropertyKey;
		public static readonly DependencyProperty PagesInfoProperty;
		static readonly DependencyPropertyKey PagesInfoPropertyKey;
		public static readonly DependencyProperty ItemsTransformProperty;
		static readonly DependencyPropertyKey ItemsTransformPropertyKey;
		/// <summary>
		/// Registers every dependency property. Only ZoomFactor, ItemsOffset and PageMargin have
		/// change callbacks; the template and Diagram properties do not.
		/// </summary>
		static PagesBackgroundControl() {
			var dProp = DependencyPropertyRegistrator<PagesBackgroundControl>.New()
				.Register(x => x.ZoomFactor, out ZoomFactorProperty, 0d, (s, e) => s.OnZoomFactorChanged((double)e.OldValue))
				.Register(x => x.ItemsOffset, out ItemsOffsetProperty, new Point(), (s, e) => s.OnItemsOffsetChanged((Point)e.OldValue))
				.Register(x => x.BackgroundTemplate, out BackgroundTemplateProperty)
				.Register(x => x.PageBackgroundTemplate, out PageBackgroundTemplateProperty)
				.Register(x => x.PageBackgroundTemplateSelector, out PageBackgroundTemplateSelectorProperty)
				.Register(x => x.Diagram, out DiagramProperty)
				.Register(x => x.PageMargin, out PageMarginProperty, new Thickness(), (s, e) => s.OnPageMarginChanged((Thickness)e.OldValue))
				.RegisterReadOnly(x => x.BackgroundInfo, out BackgroundInfoPropertyKey, out BackgroundInfoProperty)
				.RegisterReadOnly(x => x.PagesInfo, out PagesInfoPropertyKey, out PagesInfoProperty)
				.RegisterReadOnly(x => x.ItemsTransform, out ItemsTransformPropertyKey, out ItemsTransformProperty);
		}
		internal void UpdateItemsTransform() {
			// The offset is scaled by the reciprocal of the zoom, so at zoom 2 an ItemsOffset of
			// (200,100) becomes (100,50), and the items are then shifted by (-100,-50).
			var offset = ItemsOffset.ScalePoint(1 / ZoomFactor);
			ItemsTransform = new TranslateTransform(-offset.X, -offset.Y);
		}
		void OnZoomFactorChanged(double oldValue) {
			UpdateItemsTransform();
		}
		/// <summary>
		/// An offset change moves the items and may change which pages are visible, so both values
		/// are rebuilt.
		/// </summary>
		void OnItemsOffsetChanged(Point oldValue) {
			UpdateItemsTransform();
			UpdatePagesInfo();
		}
		internal void UpdateBackgroundInfo() {
			// The margin comes from the diagram, not from this control's PageMargin property.
			BackgroundInfo = Diagram.With(x => new BackgroundInfo(x.PageMargin));
		}
		internal void UpdatePagesInfo() {
			// Without a diagram there is no page layout, so the page list is cleared.
			if (Diagram == null) {
				PagesInfo = null;
				return;
			}
			var availableArea = Diagram.Controller.ActualPageBounds;
			// Pages are laid out as print pages over the controller's actual page bounds.
			var info = DiagramPageUtils.CreateDiagramPrintPages(Diagram, availableArea);
			// Each page must carry an index, because Index.Value is read directly. ToArray stores
			// a fixed snapshot, so later layout changes need another call to show up.
			PagesInfo = info.Pages.Select(p => new PageInfo(p.Bounds, Diagram.PageMargin, p.Index.Value)).ToArray();
		}
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			UpdateBackgroundInfo();
			UpdatePagesInfo();
		}
		/// <summary>
		/// The new margin value is ignored; both values are rebuilt from the diagram's current
		/// state.
		/// </summary>
		void OnPageMarginChanged(Thickness thickness) {
			UpdatePagesInfo();
			UpdateBackgroundInfo();
		}
		public double ZoomFactor {
			get { return (double)GetValue(ZoomFactorProperty); }
			set { SetValue(ZoomFactorProperty, value); }
		}
		public Point ItemsOffset {
			get { return (Point)GetValue(ItemsOffsetProperty); }
			set { SetValue(ItemsOffsetProperty, value); }
		}
		public DataTemplate BackgroundTemplate {
			get { return (DataTemplate)GetValue(BackgroundTemplateProperty); }
			set { SetValue(BackgroundTemplateProperty, value); }
		}
		public DataTemplate PageBackgroundTemplate {
			get { return (DataTemplate)GetValue(PageBackgroundTemplateProperty); }
			set { SetValue(PageBackgroundTemplateProperty, value); }
		}
		public DataTemplateSelector PageBackgroundTemplateSelector {
			get { return (DataTemplateSelector)GetValue(PageBackgroundTemplateSelectorProperty); }
			set { SetValue(PageBackgroundTemplateSelectorProperty, value); }
		}
		public DiagramControl Diagram {
			get { return (DiagramControl)GetValue(DiagramProperty); }
			set { SetValue(DiagramProperty, value); }
		}
		public Thickness PageMargin {
			get { return (Thickness)GetValue(PageMarginProperty); }
			set { SetValue(PageMarginProperty, value); }
		}
		public BackgroundInfo BackgroundInfo {
			get { return (BackgroundInfo)GetValue(BackgroundInfoProperty); }
			private set { SetValue(BackgroundInfoPropertyKey, value); }
		}
		public IEnumerable<PageInfo> PagesInfo {
			get { return (IEnumerable<PageInfo>)GetValue(PagesInfoProperty); }
			private set { SetValue(PagesInfoPropertyKey, value); }
		}
		public Transform ItemsTransform {
			get { return (Transform)GetValue(ItemsTransformProperty); }
			private set { SetValue(ItemsTransformPropertyKey, value); }
		}
	}
	/// <summary>
	/// Draws an AxisLine after CorrectForRender adjusts its endpoints, so every caller draws the
	/// corrected line rather than the raw one.
	/// </summary>
	static class DrawingContextExtensions {
		public static void DrawCorrectedLine(this DrawingContext drawingContext, Pen pen, AxisLine line) {
			line = line.CorrectForRender();
			drawingContext.DrawLine(pen, line.From, line.To);
		}
	}
}
