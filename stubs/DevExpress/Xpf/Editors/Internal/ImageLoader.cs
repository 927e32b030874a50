// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Internal.ImageLoader.
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Editors.Internal {
	public static class ImageLoader {
		public static byte[] ImageToByteArray(ImageSource source) {
			var bitmap = source as BitmapSource;
			if(bitmap == null)
				return new byte[0];
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			using(var stream = new MemoryStream()) {
				encoder.Save(stream);
				return stream.ToArray();
			}
		}
	}
}
