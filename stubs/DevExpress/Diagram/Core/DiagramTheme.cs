// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramTheme.
namespace DevExpress.Diagram.Core {
	public class DiagramTheme {
		public DiagramTheme(string name, DiagramColorPalette colorPalette) {
			Name = name;
			ColorPalette = colorPalette;
		}
		public string Name { get; private set; }
		public DiagramColorPalette ColorPalette { get; private set; }
	}
}
