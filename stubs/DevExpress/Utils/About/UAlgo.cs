// Stand-in for the DevExpress class DevExpress.Utils.About.UAlgo.
namespace DevExpress.Utils.About {
	public class UAlgo {
		public static readonly UAlgo Default = new UAlgo();
		public void DoEvent(int category, int action, string message) {
		}
	}
}
