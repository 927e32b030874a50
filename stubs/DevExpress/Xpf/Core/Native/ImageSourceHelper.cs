// Stand-in for the DevExpress class DevExpress.Xpf.Core.Native.ImageSourceHelper.
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core.Native {
	public static class ImageSourceHelper {
		public static ImageSource GetImageSource(Uri uri) {
			return new BitmapImage(uri);
		}
	}
}
