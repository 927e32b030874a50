// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.ListsWithNamesValues.
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
	public static class ListsWithNamesValues {
		public static readonly Dictionary<Type, string> ParameterTypes = new Dictionary<Type, string> {
			{ typeof(string), "String" },
			{ typeof(DateTime), "Date and Time" },
			{ typeof(short), "Number (16 bit integer)" },
			{ typeof(int), "Number (32 bit integer)" },
			{ typeof(long), "Number (64 bit integer)" },
			{ typeof(float), "Number (floating-point)" },
			{ typeof(double), "Number (double-precision floating-point)" },
			{ typeof(decimal), "Number (decimal)" },
			{ typeof(bool), "Boolean" },
			{ typeof(Guid), "Guid" },
			{ typeof(DevExpress.DataAccess.Expression), "Expression" }
		};
	}
}
