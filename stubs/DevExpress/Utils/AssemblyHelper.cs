// Stand-in for the DevExpress class DevExpress.Utils.AssemblyHelper.
using System;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace DevExpress.Utils {
	public static class AssemblyHelper {
		public static Uri GetResourceUri(Assembly assembly, string path) {
			return new Uri(string.Format("pack://application:,,,/{0};component/{1}", assembly.GetName().Name, path.TrimStart('/')), UriKind.Absolute);
		}
	}
}
