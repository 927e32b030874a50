// Stand-in for the DevExpress class DevExpress.DisplayNameProviderExtensions.
using System.Windows.Media.Imaging;

namespace DevExpress {
	public static class DisplayNameProviderExtensions {
		public static string GetFieldDisplayName(this DevExpress.Data.IDisplayNameProvider provider, string table, string column) {
			return provider.GetFieldDisplayName(new[] { table, column });
		}
	}
}
