// Stand-in for the DevExpress class DevExpress.Xpf.Core.DXImageInfo.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Core {
	public class DXImageInfo {
		public DXImageInfo(string imageName) {
			ImageName = imageName;
		}
		public string ImageName { get; private set; }
		public ImageSource CreateImageSource() {
			var uri = new Uri("pack://application:,,,/DevExpress.Images;component/Images/" + ImageName, UriKind.Absolute);
			return new BitmapImage { UriSource = uri };
		}
	}

	public class DXImageConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(string);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			return new DXImageInfo((string)value);
		}
	}

	public class DXImageExtension : MarkupExtension {
		public DXImageInfo Image { get; set; }
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return Image == null ? null : Image.CreateImageSource();
		}
	}
}
