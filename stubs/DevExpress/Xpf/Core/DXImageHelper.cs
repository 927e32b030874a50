// Stand-in for the DevExpress class DevExpress.Xpf.Core.DXImageHelper.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core {
	public static class DXImageHelper {
		public static ImageSource GetImageSource(string id) {
			return GetImageSource(id, ImageSize.Size16x16);
		}
		public static ImageSource GetImageSource(string id, ImageSize size) {
			return new DXImageInfo(id + (size == ImageSize.Size32x32 ? "_32x32.png" : "_16x16.png")).CreateImageSource();
		}
	}
}
