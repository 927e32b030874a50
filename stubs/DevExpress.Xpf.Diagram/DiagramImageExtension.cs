// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramImageExtension.
using System;
using System.Printing;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram {
	public class DiagramImageExtension : MarkupExtension {
		public string Name { get; set; }
		public static object GetDiagramImage(string name) {
			return DevExpress.Xpf.Core.Native.ImageSourceHelper.GetImageSource(DevExpress.Utils.AssemblyHelper.GetResourceUri(typeof(DiagramImageExtension).Assembly, name.Replace('.', '/')));
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return GetDiagramImage(Name);
		}
	}
}
