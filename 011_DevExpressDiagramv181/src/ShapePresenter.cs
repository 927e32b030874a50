/*
 * Draws a diagram shape geometry scaled by a zoom factor and shows an optional text part placed
 * inside the editor bounds. Property changes flagged AffectsRender repaint through OnRender.
 * Content, alignment, background and bounds changes go through Update, which repaints and
 * refreshes the Text template part. The text margin comes from EditorBounds, ContentPadding and
 * the control's actual size, so it is recomputed on resize as well as on padding changes. Stroke,
 * StrokeThickness and StrokeDashArray are DiagramItem's properties, added to this class with
 * AddOwner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
namespace DevExpress.Xpf.Diagram {
	[TemplatePart(Name = PART_Text, Type = typeof(TextBlock))]
	public class ShapePresenter : Control<ShapePresenter> {
		const string PART_Text = "Text";
		TextBlock text;
		/// <summary>
		/// Kept between renders and passed back into DiagramThemeHelper.GetPen on each OnRender
		/// call.
		/// </summary>
		Pen pen;
		public static readonly DependencyProperty SelectionStrokeWidthProperty;
		public static readonly DependencyProperty ShapeProperty;
		public static readonly DependencyProperty ShowContentProperty;
		public static readonly DependencyProperty ContentProperty;
		public static readonly DependencyProperty ContentPaddingProperty;
		public static readonly DependencyProperty ContentBackgroundProperty;
		public static readonly DependencyProperty EditorBoundsProperty;
		public static readonly DependencyProperty ZoomProperty;
		public static readonly DependencyProperty PenLineCapProperty;
		public static readonly DependencyProperty StrokeProperty;
		public static readonly DependencyProperty StrokeThicknessProperty;
		public static readonly DependencyProperty StrokeDashArrayProperty;
		/// <summary>
		/// Both content alignments default to Center. SelectionStrokeWidth defaults to 7, Zoom to
		/// 1, StrokeThickness to 1 and PenLineCap to Flat.
		/// </summary>
		static ShapePresenter() {
			DependencyPropertyRegistrator<ShapePresenter>.New()
				.OverrideMetadata(BackgroundProperty, x => x.Update())
				.OverrideMetadata(VerticalContentAlignmentProperty, VerticalAlignment.Center, x => x.Update())
				.OverrideMetadata(HorizontalContentAlignmentProperty, HorizontalAlignment.Center, x => x.Update())
				.Register(d => d.SelectionStrokeWidth, out SelectionStrokeWidthProperty, 7.0, (d, e) => d.OnSelectionStrokeWidthChanged(e), FrameworkPropertyMetadataOptions.AffectsRender)
				.Register(d => d.Shape, out ShapeProperty, null, FrameworkPropertyMetadataOptions.AffectsRender)
				.Register(d => d.ShowContent, out ShowContentProperty, true, x => x.Update())
				.Register(d => d.Content, out ContentProperty, null, x => x.Update())
				.Register(d => d.ContentPadding, out ContentPaddingProperty, new Thickness(), x => x.UpdateInactiveEditorBounds())
				.Register(d => d.ContentBackground, out ContentBackgroundProperty, null, x => x.Update())
				.Register(d => d.EditorBounds, out EditorBoundsProperty, new Rect(), x => x.Update())
				.Register(x => x.Zoom, out ZoomProperty, 1.0, FrameworkPropertyMetadataOptions.AffectsRender)
				.Register(x => x.PenLineCap, out PenLineCapProperty, PenLineCap.Flat, FrameworkPropertyMetadataOptions.AffectsRender)
				.AddOwner(x => x.Stroke, out StrokeProperty, DiagramItem.StrokeProperty, null, FrameworkPropertyMetadataOptions.AffectsRender)
				.AddOwner(x => x.StrokeThickness, out StrokeThicknessProperty, DiagramItem.StrokeThicknessProperty, 1d, FrameworkPropertyMetadataOptions.AffectsRender)
				.AddOwner(x => x.StrokeDashArray, out StrokeDashArrayProperty, DiagramItem.StrokeDashArrayProperty, null, FrameworkPropertyMetadataOptions.AffectsRender);
		}
		public ShapePresenter() {
			// The margin depends on ActualWidth and ActualHeight, so it has to be recomputed on
			// every resize.
			SizeChanged += (d, e) => UpdateInactiveEditorBounds();
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// If the template has no Text part, text stays null, and Update then leaves the text
			// alone.
			text = (TextBlock)GetTemplateChild(PART_Text);
			// Pushes values that were set before the template was applied onto the new TextBlock.
			Update();
		}
		void Update() {
			InvalidateVisual();
			if(text != null) {
				// The text is shown only when Content is non-empty and ShowContent is true.
				text.Visibility = !string.IsNullOrEmpty(Content) && ShowContent ? Visibility.Visible : Visibility.Collapsed;
				text.Text = Content;
				text.Background = ContentBackground;
				text.HorizontalAlignment = HorizontalContentAlignment;
				text.VerticalAlignment = VerticalContentAlignment;
				UpdateInactiveEditorBounds();
			}
		}
		void UpdateInactiveEditorBounds() {
			MayBe.Do(text, x => x.Margin = GetEditorMargin());
		}
		Thickness GetEditorMargin() {
			// When MathHelper.IsNotaRect reports EditorBounds, the margin is ContentPadding alone.
			if(MathHelper.IsNotaRect(EditorBounds))
				return ContentPadding;
			var bounds = EditorBounds;
			// Insets the text to the bounds. With ActualWidth 100, ActualHeight 50 and bounds at
			// (10,5) sized 60×30, Right is 70 and Bottom is 35, giving 10,5,30,15 before
			// ContentPadding is added.
			return new Thickness(bounds.Left, bounds.Top, ActualWidth - bounds.Right, ActualHeight - bounds.Bottom).Add(ContentPadding);
		}
		protected override void OnRender(DrawingContext drawingContext) {
			MayBe.Do(Shape, x => {
				// The whole drawing is scaled by Zoom, and the Pop below removes the transform
				// again.
				drawingContext.PushTransform(new ScaleTransform(Zoom, Zoom));
				pen = DiagramThemeHelper.GetPen(pen, Stroke, StrokeThickness, StrokeDashArray, PenLineCap);
				// Dividing by Zoom keeps the selection stroke at its set width after scaling: 7 at
				// Zoom 2 is drawn as 3.5 and scaled back to 7.
				DiagramShapeFactory.Draw(x, drawingContext, Background, pen, SelectionStrokeWidth / Zoom);
				drawingContext.Pop();
			});
		}
		public void OnSelectionStrokeWidthChanged(DependencyPropertyChangedEventArgs e) {
		}
		public double SelectionStrokeWidth {
			get { return (double)GetValue(SelectionStrokeWidthProperty); }
			set { SetValue(SelectionStrokeWidthProperty, value); }
		}
		public ShapeGeometry Shape {
			get { return (ShapeGeometry)GetValue(ShapeProperty); }
			set { SetValue(ShapeProperty, value); }
		}
		public bool ShowContent {
			get { return (bool)GetValue(ShowContentProperty); }
			set { SetValue(ShowContentProperty, value); }
		}
		public string Content {
			get { return (string)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}
		public Thickness ContentPadding {
			get { return (Thickness)GetValue(ContentPaddingProperty); }
			set { SetValue(ContentPaddingProperty, value); }
		}
		public Brush ContentBackground {
			get { return (Brush)GetValue(ContentBackgroundProperty); }
			set { SetValue(ContentBackgroundProperty, value); }
		}
		public Rect EditorBounds {
			get { return (Rect)GetValue(EditorBoundsProperty); }
			set { SetValue(EditorBoundsProperty, value); }
		}
		public double Zoom {
			get { return (double)GetValue(ZoomProperty); }
			set { SetValue(ZoomProperty, value); }
		}
		public PenLineCap PenLineCap {
			get { return (PenLineCap)GetValue(PenLineCapProperty); }
			set { SetValue(PenLineCapProperty, value); }
		}
		public Brush Stroke {
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}
		public double StrokeThickness {
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}
		public DoubleCollection StrokeDashArray {
			get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); }
			set { SetValue(StrokeDashArrayProperty, value); }
		}
	}
}
