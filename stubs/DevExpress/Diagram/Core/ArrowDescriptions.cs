// Stand-in for the DevExpress class DevExpress.Diagram.Core.ArrowDescriptions.
using System.Windows.Media.Imaging;

namespace DevExpress.Diagram.Core {
	/// <summary>
	/// Only two arrows are defined in this stub; the DevExpress class offers many more.
	/// </summary>
	public static class ArrowDescriptions {
		public static readonly ArrowDescription FilledDot = new ArrowDescription("FilledDot");
		public static readonly ArrowDescription Filled90 = new ArrowDescription("Filled90");
	}

	public class ArrowDescription {
		public ArrowDescription(string id) {
			Id = id;
		}
		public string Id { get; private set; }
		public override string ToString() {
			return Id;
		}
	}
}
