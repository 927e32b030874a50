// Stand-in for the DevExpress enum DevExpress.Diagram.Core.PrintExportMode.
using System.Windows.Controls;

namespace DevExpress.Diagram.Core {
	public enum PrintExportMode {
		Page,
		Content
	}
}
