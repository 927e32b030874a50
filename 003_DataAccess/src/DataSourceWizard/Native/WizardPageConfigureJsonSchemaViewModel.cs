/*
 * Converts a JSON schema node into the text shown for its type, and can be used directly in XAML
 * as a markup extension.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using DevExpress.DataAccess.Native;
	using DevExpress.DataAccess.Native.ObjectBinding;
	using DevExpress.DataAccess.Json;
	using System.Windows.Markup;
	using System.Globalization;
	using System.Windows.Data;
	using System;
	using DevExpress.Utils;

	public class JsonNodeTypeConverter : MarkupExtension, IValueConverter {
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Null passes through unchanged, and any other value must be a JsonSchemaNode for the
			// Guard call to accept it. Object nodes show the short name of their type; other nodes
			// show their node type name.
			if(value == null) return value;
			var node = Guard.ArgumentMatchType<JsonSchemaNode>(value, "value");
			return node.NodeType == JsonNodeType.Object ?
				TypeNamesHelper.ShortName(node.Type) : node.NodeType.ToString();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
		/// <summary>
		/// Returns itself, so the converter can be written inline in markup without declaring a
		/// resource.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
