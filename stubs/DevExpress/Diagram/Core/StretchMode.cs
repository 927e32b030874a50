// Stand-in for the DevExpress enum DevExpress.Diagram.Core.StretchMode.
namespace DevExpress.Diagram.Core {
	public enum StretchMode {
		FitProportional,
		Stretch,
		Uniform,
		UniformToFill
	}
}
