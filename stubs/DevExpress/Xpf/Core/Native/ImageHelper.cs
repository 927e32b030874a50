// Stand-in for the DevExpress class DevExpress.Xpf.Core.Native.ImageHelper.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Core.Native {
	public static class ImageHelper {
		public static ImageSource CreateImageFromStream(Stream stream) {
			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = stream;
			image.EndInit();
			return image;
		}
		public static ImageSource CreateImageSource(System.Drawing.Image image) {
			using(var stream = new MemoryStream()) {
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				return CreateImageFromStream(stream);
			}
		}
	}
}
