// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ResizeMode.
using System.Windows;

namespace DevExpress.Diagram.Core {
	public enum ResizeMode {
		None,
		ScaleSingle,
		Both
	}
}
