// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramTool.
namespace DevExpress.Diagram.Core {
	public abstract class DiagramTool {
	}

	public class ContainerTool : DiagramTool {
		public ContainerTool(ContainerShapeDescription shape) {
			Shape = shape;
		}
		public ContainerShapeDescription Shape { get; private set; }
	}

	public class ContainerShapeDescription {
		public ContainerShapeDescription(string name) {
			Name = name;
		}
		public string Name { get; private set; }
	}
}
