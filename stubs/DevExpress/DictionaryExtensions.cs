// Stand-in for the DevExpress class DevExpress.DictionaryExtensions.
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace DevExpress {
	public static class DictionaryExtensions {
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) {
			return dictionary.GetValueOrDefault(key, default(TValue));
		}
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) {
			TValue result;
			return dictionary.TryGetValue(key, out result) ? result : defaultValue;
		}
	}
}
