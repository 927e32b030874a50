// Stand-in for the DevExpress enum DevExpress.Xpf.Core.ImageSize.
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core {
	public enum ImageSize {
		Size16x16,
		Size32x32
	}
}
