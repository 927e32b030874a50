// Stand-in for the DevExpress class DevExpress.LinqExtensions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress {
	public static class LinqExtensions {
		public static bool IsSingle<T>(this IEnumerable<T> source) {
			return source.Take(2).Count() == 1;
		}
		public static IEnumerable<T> Yield<T>(this T item) {
			yield return item;
		}
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			foreach(var item in source)
				action(item);
		}
	}
}
