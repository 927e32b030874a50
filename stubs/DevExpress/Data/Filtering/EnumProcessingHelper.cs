// Stand-in for the DevExpress class DevExpress.Data.Filtering.EnumProcessingHelper.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering {
	public static class EnumProcessingHelper {
		static readonly HashSet<Type> registered = new HashSet<Type>();
		/// <summary>
		/// Only records the type in a set that nothing here reads, unlike DevExpress, where a
		/// registered enum's values can be named in criteria strings.
		/// </summary>
		public static void RegisterEnum(Type enumType) {
			registered.Add(enumType);
		}
	}
}
