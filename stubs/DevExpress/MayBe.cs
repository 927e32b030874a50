// Stand-in for the DevExpress class DevExpress.MayBe.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress {
	public static class MayBe {
		public static TResult With<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator) where TInput : class where TResult : class {
			return o == null ? null : evaluator(o);
		}
		public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator, Func<TResult> fallback) where TInput : class {
			return o != null ? evaluator(o) : fallback();
		}
		public static TInput Do<TInput>(this TInput o, Action<TInput> action) where TInput : class {
			if(o != null)
				action(o);
			return o;
		}
		public static TInput If<TInput>(this TInput o, Func<TInput, bool> evaluator) where TInput : class {
			return o != null && evaluator(o) ? o : null;
		}
		public static IEnumerable<T> Unfold<T>(this T seed, Func<T, T> next, Func<T, bool> stop) {
			for(var current = seed; !stop(current); current = next(current))
				yield return current;
		}
		public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getItems) {
			return source.SelectMany(x => x.Yield().Concat(getItems(x).Flatten(getItems)));
		}
	}
}
