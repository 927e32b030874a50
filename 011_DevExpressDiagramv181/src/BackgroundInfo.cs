/*
 * Holds a padding thickness in an immutable object whose only value is set by its constructor.
 */
using DevExpress.Utils;
namespace DevExpress.Xpf.Diagram {
	using Thickness = System.Windows.Thickness;
	public class BackgroundInfo : ImmutableObject {
		public Thickness Padding { get; private set; }
		public BackgroundInfo(Thickness padding) {
			Padding = padding;
		}
	}
}
