// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramImage.
using System.IO;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public interface IDiagramImage : IDiagramItem {
		object Image { get; }
		StretchMode StretchMode { get; }
		ImageFlipMode FlipMode { get; }
		Size SourceImageSize { get; }
		ShapeGeometry PlaceholderGeometry { get; set; }
		void InvalidateVisual();
		void UpdateImage();
		byte[] GetImageAsByteArray();
		object CreateImage(Stream stream);
	}

	public static class DiagramImageExtensions {
		/// <summary>
		/// Only asks the image to update here, while DevExpress FitToImage also resizes the item to
		/// its source image.
		/// </summary>
		public static void FitToImage(this IDiagramImage image) {
			image.UpdateImage();
		}
	}
}
