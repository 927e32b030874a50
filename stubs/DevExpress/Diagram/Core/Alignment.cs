// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Alignment.
namespace DevExpress.Diagram.Core {
	public enum Alignment {
		Near,
		Center,
		Far
	}
}
