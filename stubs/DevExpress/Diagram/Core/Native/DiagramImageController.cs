// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramImageController.
using System;
using System.IO;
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
			return element == null ? Rect.Empty : new Rect(0, 0, element.ActualWidth, element.ActualHeight);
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
			return Matrix.Identity;
		}
	}
}
