/*
 * One-way WPF converter that turns a string into a window title, using
 * TemplateDiagramDesigner.WindowTitleConverter or a function passed to the internal constructor.
 * Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
	public class TemplateDesignerTitleConverter : IValueConverter {
		readonly Func<string, string> converter;
		public TemplateDesignerTitleConverter() {
			converter = TemplateDiagramDesigner.WindowTitleConverter;
		}
		internal TemplateDesignerTitleConverter(Func<string, string> converter) {
			this.converter = converter;
		}
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// A non-string value throws InvalidCastException, and null is passed on as null.
			return converter((string)value);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
