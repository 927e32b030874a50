// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramImageController.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public class DiagramImageController : DiagramItemController {
		public DiagramImageController(IDiagramImage image) : base(image) {
		}
		IDiagramImage Image { get { return (IDiagramImage)Item; } }
		public string Content { get { return Image.Image == null ? string.Empty : null; } }
		public void OnImageChanged(object oldValue) {
			Image.UpdateImage();
		}
		public void OnStretchChanged(StretchMode oldValue) {
			Image.InvalidateVisual();
		}
		public void OnAllowPlaceholderChanged() {
			Image.InvalidateVisual();
		}
		public Rect GetImageBounds() {
			var element = Item as FrameworkElement;
			if(element == null)
				return Rect.Empty;
			var size = new Size(element.ActualWidth, element.ActualHeight);
			var source = Image.SourceImageSize;
			if(source.IsEmpty || source.Width <= 0 || source.Height <= 0 || Image.StretchMode == StretchMode.Stretch)
				return new Rect(size);
			var scaleX = size.Width / source.Width;
			var scaleY = size.Height / source.Height;
			var scale = Image.StretchMode == StretchMode.UniformToFill ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
			var imageSize = new Size(source.Width * scale, source.Height * scale);
			return new Rect(new Point((size.Width - imageSize.Width) / 2, (size.Height - imageSize.Height) / 2), imageSize);
		}
		public Stream GetImageStream(object source) {
			var bytes = source as byte[];
			if(bytes != null)
				return new MemoryStream(bytes);
			var uri = source as Uri;
			if(uri != null && uri.IsAbsoluteUri && uri.IsFile && File.Exists(uri.LocalPath))
				return File.OpenRead(uri.LocalPath);
			return source as Stream;
		}
		public Matrix GetImageTransform() {
			var matrix = Matrix.Identity;
			var element = Item as FrameworkElement;
			if(element == null || Image.FlipMode == ImageFlipMode.None)
				return matrix;
			var centerX = element.ActualWidth / 2;
			var centerY = element.ActualHeight / 2;
			if(Image.FlipMode == ImageFlipMode.Horizontal)
				matrix.ScaleAt(-1, 1, centerX, centerY);
			else
				matrix.ScaleAt(1, -1, centerX, centerY);
			return matrix;
		}
	}
}
