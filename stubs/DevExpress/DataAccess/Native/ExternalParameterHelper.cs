// Stand-in for the DevExpress class DevExpress.DataAccess.Native.ExternalParameterHelper.
using System;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native {
	public static class ExternalParameterHelper {
		public static string GenerateParameterName(Func<string, bool> nameExists) {
			return new PrefixNameGenerator("parameter", 1).GenerateName(new Predicate<string>(nameExists));
		}
	}
}
