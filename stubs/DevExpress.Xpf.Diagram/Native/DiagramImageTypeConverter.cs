// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.DiagramImageTypeConverter.
using System;
using System.ComponentModel;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Diagram.Native {
	public class DiagramImageTypeConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			return value is string ? value : base.ConvertFrom(context, culture, value);
		}
	}
}
