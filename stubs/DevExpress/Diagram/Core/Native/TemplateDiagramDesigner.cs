// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.TemplateDiagramDesigner.
using System;

namespace DevExpress.Diagram.Core.Native {
	public static class TemplateDiagramDesigner {
		public static readonly Func<string, string> WindowTitleConverter = title => string.IsNullOrEmpty(title) ? "Template Designer" : title + " - Template Designer";
	}
}
