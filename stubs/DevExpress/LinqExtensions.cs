// Stand-in for the DevExpress class DevExpress.LinqExtensions.
using System;
using System.Collections.Generic;

namespace DevExpress {
	public static class LinqExtensions {
		public static IEnumerable<T> Yield<T>(this T item) {
			yield return item;
		}
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			foreach(var item in source)
				action(item);
		}
	}
}
