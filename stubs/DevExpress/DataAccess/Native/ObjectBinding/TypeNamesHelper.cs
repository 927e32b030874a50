// Stand-in for the DevExpress class DevExpress.DataAccess.Native.ObjectBinding.TypeNamesHelper.
using System;
using System.Linq;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.ObjectBinding {
	public static class TypeNamesHelper {
		public static string ShortName(Type type) {
			if(!type.IsGenericType)
				return type.Name;
			var name = type.Name.Substring(0, type.Name.IndexOf('`'));
			return name + "<" + string.Join(", ", type.GetGenericArguments().Select(ShortName)) + ">";
		}
	}
}
