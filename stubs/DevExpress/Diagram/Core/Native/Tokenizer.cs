// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.Tokenizer.
using System;
using System.Globalization;

namespace DevExpress.Diagram.Core.Native {
	public static class Tokenizer {
		public static char GetNumericListSeparator(IFormatProvider provider) {
			var info = NumberFormatInfo.GetInstance(provider);
			return info.NumberDecimalSeparator.Length > 0 && info.NumberDecimalSeparator[0] == ',' ? ';' : ',';
		}
	}
}
