/*
 * Renders a diagram item that shows an image, with an optional background, a stroke border,
 * flipping and stretching, plus a text block taken from the template. The static constructor
 * registers the dependency properties. Changes to Image, StretchMode and AllowPlaceholder are
 * routed to the DiagramImageController created for the item, while FlipMode and render size
 * changes rebuild ImageTransform locally. IDiagramImage.UpdateImage resolves the Image value into
 * a cached ImageSource, publishes its size, then redraws. OnRender and HitTestCore both take the
 * image bounds from the controller, and CanEdit is pinned to false and hidden from property lists.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Diagram.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ImageConverter = System.Drawing.ImageConverter;
using TypeConverter = System.ComponentModel.TypeConverterAttribute;
namespace DevExpress.Xpf.Diagram {
	[
	TemplatePart(Name = PART_TextBlock, Type = typeof(TextBlock)),
	ContentProperty("Image"),
	ItemContentPropertyAttribute("Image")
	]
	public class DiagramImage : DiagramItem, IDiagramImage {
		/// <summary>
		/// Name the template must give the TextBlock that shows the controller's Content; a
		/// template without it leaves textBlock null.
		/// </summary>
		const string PART_TextBlock = "PART_TextBlock";
		/// <summary>
		/// Shared System.Drawing converter used to turn Image values it accepts into GDI+ images;
		/// it is created once in the static constructor.
		/// </summary>
		static ImageConverter imageConverter;
		TextBlock textBlock;
		/// <summary>
		/// Cached result of GetImageSource, refreshed only by IDiagramImage.UpdateImage and read by
		/// rendering, sizing and byte export.
		/// </summary>
		ImageSource imageSource;
		public static readonly DependencyProperty ImageTransformProperty;
		static readonly DependencyPropertyKey ImageTransformPropertyKey;
		public static readonly DependencyProperty FlipModeProperty;
		public static readonly DependencyProperty ImageProperty;
		public static readonly DependencyProperty StretchModeProperty;
		public static readonly DependencyProperty AllowPlaceholderProperty;
		static readonly DependencyPropertyKey PlaceholderGeometryPropertyKey;
		public static readonly DependencyProperty PlaceholderGeometryProperty;
		static readonly DependencyPropertyKey SourceImageSizePropertyKey;
		public static readonly DependencyProperty SourceImageSizeProperty;
		static DiagramImage() {
			// FlipMode changes only rebuild the local transform, while the Image, StretchMode and
			// AllowPlaceholder changes below go to the controller.
			FlipModeProperty = DependencyProperty.Register("FlipMode", typeof(ImageFlipMode), typeof(DiagramImage), new PropertyMetadata(ImageFlipMode.None,
				(d, e) => ((DiagramImage)d).OnFlipModeChanged((ImageFlipMode)e.OldValue)));
			ImageProperty = DependencyProperty.Register("Image", typeof(object), typeof(DiagramImage),
				new PropertyMetadata(null, (d, e) => ((DiagramImage)d).Controller().OnImageChanged(e.OldValue)));
			StretchModeProperty = DependencyProperty.Register("StretchMode", typeof(StretchMode), typeof(DiagramImage),
				new PropertyMetadata(StretchMode.FitProportional, (d, e) => ((DiagramImage)d).Controller().OnStretchChanged((StretchMode)e.OldValue)));
			AllowPlaceholderProperty = DependencyProperty.Register("AllowPlaceholder", typeof(bool), typeof(DiagramImage), new PropertyMetadata(true,
				(d, e) => ((DiagramImage)d).Controller().OnAllowPlaceholderChanged()));
			// Read-only properties are registered with keys, so only this class can set them,
			// through the private setters.
			PlaceholderGeometryPropertyKey = DependencyProperty.RegisterReadOnly("PlaceholderGeometry", typeof(ShapeGeometry), typeof(DiagramImage), new PropertyMetadata(null));
			PlaceholderGeometryProperty = PlaceholderGeometryPropertyKey.DependencyProperty;
			// The Size.Empty default matches what GetImageSize returns when no image is loaded.
			SourceImageSizePropertyKey = DependencyProperty.RegisterReadOnly("SourceImageSize", typeof(Size), typeof(DiagramImage), new PropertyMetadata(Size.Empty));
			SourceImageSizeProperty = SourceImageSizePropertyKey.DependencyProperty;
			// Overrides the default style key, redraws on Background changes, adds read-only
			// ImageTransform (identity by default, affects render) and pins CanEdit to false.
			DependencyPropertyRegistrator<DiagramImage>.New()
				.OverrideDefaultStyleKey()
				.OverrideMetadata(Control.BackgroundProperty, (DiagramImage x) => x.OnBackgroundChanged())
				.RegisterReadOnly(x => x.ImageTransform, out ImageTransformPropertyKey, out ImageTransformProperty, Transform.Identity, FrameworkPropertyMetadataOptions.AffectsRender)
				.FixPropertyValue(CanEditProperty, false);
			imageConverter = new ImageConverter();
		}
		/// <summary>
		/// One helper, so that GetImageSource and IDiagramImage.CreateImage decode streams the same
		/// way.
		/// </summary>
		static ImageSource CreateImageFromStream(Stream stream) {
			return ImageHelper.CreateImageFromStream(stream);
		}
		/// <summary>
		/// Sealed, so subclasses customize the controller by overriding CreateImageController,
		/// which keeps it a DiagramImageController.
		/// </summary>
		protected sealed override DiagramItemController CreateItemController() {
			return CreateImageController();
		}
		protected virtual DiagramImageController CreateImageController() {
			return new DiagramImageController(this);
		}
		void UpdateText() {
			textBlock.Do(x => x.Text = this.Controller().Content);
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Re-fetches the text part each time the template is applied and pushes the current
			// content into it.
			textBlock = this.GetTemplateChild(PART_TextBlock) as TextBlock;
			UpdateText();
		}
		/// <summary>
		/// Draws the background and stroke over the full render size. When an image exists, it then
		/// draws the image inside ImageBounds under ImageTransform, clipped to the render size. The
		/// two Pops undo the transform and then the clip, in reverse order.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);
			drawingContext.DrawRectangle(Background, new Pen(Stroke, StrokeThickness), new Rect(RenderSize));
			imageSource.Do(x => {
				drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));
				drawingContext.PushTransform(ImageTransform);
				drawingContext.DrawImage(x, ImageBounds);
				drawingContext.Pop();
				drawingContext.Pop();
			});
		}
		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters) {
			var hitPoint = hitTestParameters.HitPoint;
			Visual visual = null;
			// With a background set, any point counts as a hit; otherwise a hit needs a point
			// inside the image bounds or, when a border brush exists, on the stroke band.
			if(Background != null || ImageBounds.Contains(hitPoint))
				visual = this;
			else if(BorderBrush != null) {
				// Each border strip is StrokeThickness wide and centred on an edge. For example, a
				// 100x50 item with StrokeThickness 4 gives margin 2, so the top strip spans x from
				// -2 to 98 and y from -2 to 2.
				var margin = StrokeThickness / 2.0;
				var borderRects = new[] {
					new Rect(-margin, -margin, ActualWidth, StrokeThickness),
					new Rect(-margin, -margin, StrokeThickness, ActualHeight),
					new Rect(ActualWidth - margin, -margin, StrokeThickness, ActualHeight),
					new Rect(-margin, ActualHeight - margin, ActualWidth, StrokeThickness),
				};
				if(borderRects.Any(r => r.Contains(hitPoint)))
					visual = this;
			}
			// Gives a null result, meaning no hit, when none of the tests above matched.
			return visual.With(x => new PointHitTestResult(x, hitPoint));
		}
		Rect ImageBounds { get { return this.Controller().GetImageBounds(); } }
		/// <summary>
		/// Resolves Image in order. An ImageSource is used as is, and a value the ImageConverter
		/// accepts is converted through System.Drawing. Anything else goes to the controller's
		/// GetImageStream, as a Uri if it is a well-formed string, otherwise unchanged.
		/// </summary>
		ImageSource GetImageSource() {
			if(Image == null)
				return null;
			ImageSource imageSource = Image as ImageSource;
			if(imageSource == null) {
				if(imageConverter.IsValid(Image))
					imageSource = ((System.Drawing.Image)imageConverter.ConvertFrom(Image)).With(x => ImageHelper.CreateImageSource(x));
				else {
					var path = Image as string;
					Uri uri = null;
					// A Uri is built only for non-empty, well-formed strings. For example,
					// "logo.png" becomes a relative Uri, while an empty string or a non-string
					// value leaves uri null, so Image itself is passed on.
					if(!(string.IsNullOrEmpty(path) || !Uri.IsWellFormedUriString(path, UriKind.RelativeOrAbsolute)))
						uri = new Uri(path, UriKind.RelativeOrAbsolute);
					var stream = this.Controller().GetImageStream(uri ?? Image);
					if(stream != null)
						imageSource = CreateImageFromStream(stream);
				}
				// Freezing converted images makes them immutable Freezables; an ImageSource
				// supplied directly is returned without being frozen here.
				if(imageSource != null && imageSource.CanFreeze)
					imageSource.Freeze();
			}
			return imageSource;
		}
		Size GetImageSize() {
			// Size.Empty, not a zero size, signals that no image is loaded.
			if(imageSource == null)
				return Size.Empty;
			return new Size(imageSource.Width, imageSource.Height);
		}
		/// <summary>
		/// Rebuilds ImageTransform after every size change, as is also done when FlipMode changes.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			UpdateImageTransform();
		}
		void OnFlipModeChanged(ImageFlipMode oldValue) {
			UpdateImageTransform();
		}
		void UpdateImageTransform() {
			// Wraps the controller's matrix; ImageTransform is registered with AffectsRender, so
			// assigning it triggers a redraw.
			ImageTransform = new MatrixTransform(this.Controller().GetImageTransform());
		}
		void IDiagramImage.InvalidateVisual() {
			UpdateText();
			InvalidateVisual();
		}
		/// <summary>
		/// Recomputes the cached source and its size before redrawing, so OnRender and hit testing
		/// see the new image.
		/// </summary>
		void IDiagramImage.UpdateImage() {
			imageSource = GetImageSource();
			SourceImageSize = GetImageSize();
			InvalidateVisual();
		}
		byte[] IDiagramImage.GetImageAsByteArray() {
			// Returns an empty array rather than null when no image is loaded.
			if(imageSource == null)
				return EmptyArray<byte>.Instance;
			return Editors.Internal.ImageLoader.ImageToByteArray(imageSource);
		}
		object IDiagramImage.CreateImage(Stream stream) {
			return CreateImageFromStream(stream);
		}
		ShapeGeometry IDiagramImage.PlaceholderGeometry {
			get { return this.PlaceholderGeometry; }
			set { this.PlaceholderGeometry = value; }
		}
		void OnBackgroundChanged() {
			InvalidateVisual();
		}
		public void FitToImage() {
			((IDiagramImage)this).FitToImage();
		}
		#region Properties
		public Transform ImageTransform {
			get { return (Transform)GetValue(ImageTransformProperty); }
			private set { this.SetValue(ImageTransformPropertyKey, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImageFlipMode"), DiagramCategory(DiagramCategory.Layout)]
		public ImageFlipMode FlipMode {
			get { return (ImageFlipMode)GetValue(FlipModeProperty); }
			set { SetValue(FlipModeProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImageImage"), DiagramCategory(DiagramCategory.Appearance), @TypeConverter(typeof(DiagramImageTypeConverter))]
		public object Image {
			get { return GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImageStretchMode"), DiagramCategory(DiagramCategory.Layout)]
		public StretchMode StretchMode {
			get { return (StretchMode)GetValue(StretchModeProperty); }
			set { SetValue(StretchModeProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImageAllowPlaceholder"), DiagramCategory(DiagramCategory.Layout)]
		public bool AllowPlaceholder {
			get { return (bool)GetValue(AllowPlaceholderProperty); }
			set { SetValue(AllowPlaceholderProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImagePlaceholderGeometry"), Browsable(false)]
		public ShapeGeometry PlaceholderGeometry {
			get { return (ShapeGeometry)GetValue(PlaceholderGeometryProperty); }
			private set { this.SetValue(PlaceholderGeometryPropertyKey, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramImageSourceImageSize"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size SourceImageSize {
			get { return (Size)GetValue(SourceImageSizeProperty); }
			private set { this.SetValue(SourceImageSizePropertyKey, value); }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public new bool? CanEdit { get { return base.CanEdit; } set { base.CanEdit = value; } }
		#endregion
		#region HiddenProperties
		/// <summary>
		/// Appends CanEdit to the base list of hidden property names.
		/// </summary>
		internal override IEnumerable<string> GetHiddenProperties() {
			return base.GetHiddenProperties().Concat(new[] { "CanEdit" });
}
		#endregion
		static void FixPropertyValues() {
			DependencyPropertyRegistrator<DiagramImage>.New()
				.FixPropertyValue(CanEditProperty, false);
		}
		public DiagramImage() : base() { }
		/// <summary>
		/// The explicit IDiagramItem members forward to the inherited WPF properties of the same
		/// names.
		/// </summary>
		bool IDiagramItem.IsTabStop {
			get { return IsTabStop; }
			set { IsTabStop = value; }
}
		object IDiagramItem.Tag {
			get { return Tag; }
			set { Tag = value; }
		}
		object IDiagramItem.DataContext {
			get { return DataContext; }
			set { DataContext = value; }
		}
	}
}
