// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramSvgImageExtension.
using System;
using System.Printing;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram {
	public class DiagramSvgImageExtension : MarkupExtension {
		public string Path { get; set; }
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return string.IsNullOrEmpty(Path) ? null : DevExpress.Xpf.Core.Native.ImageSourceHelper.GetImageSource(DevExpress.Utils.AssemblyHelper.GetResourceUri(typeof(DiagramSvgImageExtension).Assembly, Path));
		}
	}
}
