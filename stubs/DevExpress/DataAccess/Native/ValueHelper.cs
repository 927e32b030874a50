// Stand-in for the DevExpress class DevExpress.DataAccess.Native.ValueHelper.
using System;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native {
	public static class ValueHelper {
		public static object GetDefaultValue(Type type) {
			if(type == null || !type.IsValueType || Nullable.GetUnderlyingType(type) != null)
				return type == typeof(string) ? string.Empty : null;
			return Activator.CreateInstance(type);
		}
	}
}
