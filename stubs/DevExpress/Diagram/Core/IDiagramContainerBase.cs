// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramContainerBase.
using System.Collections.Generic;

namespace DevExpress.Diagram.Core {
	public interface IDiagramContainerBase : IDiagramItem {
		ContainerLayout Layout { get; set; }
		IEnumerable<IDiagramItem> Children { get; }
	}
}
