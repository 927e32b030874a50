// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.Generation.DiagramCommandsHelper.
namespace DevExpress.Diagram.Core.Native.Generation {
	public static class DiagramCommandsHelper {
		public static string GetDiagramHotKeyMember(string command, object parameter) {
			return parameter == null ? command : command + "_" + parameter;
		}
	}
}
