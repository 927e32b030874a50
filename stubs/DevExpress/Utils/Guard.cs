// Stand-in for the DevExpress class DevExpress.Utils.Guard.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Utils {
	public static class Guard {
		public static void ArgumentNotNull(object argument, string argumentName) {
			if(argument == null)
				throw new ArgumentNullException(argumentName);
		}
		public static void ArgumentMatch<T>(T argument, string argumentName, Func<T, bool> predicate) {
			if(!predicate(argument))
				throw new ArgumentException(argumentName);
		}
		public static T ArgumentMatchType<T>(object argument, string argumentName) {
			if(!(argument is T))
				throw new ArgumentException(argumentName);
			return (T)argument;
		}
	}
}
