// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramControl.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public interface IDiagramControl {
		Size PageSize { get; }
		double ZoomFactor { get; set; }
		IEnumerable<IDiagramItem> SelectedItems { get; }
		object LayoutSettings { get; set; }
	}
}
