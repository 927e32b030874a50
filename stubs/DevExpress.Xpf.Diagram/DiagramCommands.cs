// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramCommands.
using System.Windows.Input;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Diagram {
	public class DiagramCommands : DiagramCommandsBase {
		readonly DiagramControl diagram;
		public DiagramCommands(DiagramControl diagram) {
			this.diagram = diagram;
			UseTool = new DelegateCommand<DiagramTool>(x => diagram.ActiveTool = x);
		}
		public ICommand UseTool { get; private set; }
	}
}
