// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase.
using System;

namespace DevExpress.Diagram.Core.Native.Generation {
	public class DiagramCommandBase {
		public DiagramCommandBase(string name, Type commandParameterType) {
			Name = name;
			CommandParameterType = commandParameterType;
		}
		public string Name { get; private set; }
		public Type CommandParameterType { get; private set; }
		public override string ToString() {
			return Name;
		}
	}
}
