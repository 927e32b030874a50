/*
 * Passes the converter parameter through only for SelectionItemData whose Parent is -1. A null
 * value, or any item with another Parent, yields null. The markup extension gives XAML a new
 * converter instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class TreeListNodeToContextMenuConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if(value == null) return null;

			var selectionData = (SelectionItemData)value;
			// The direct cast throws for any non-null value that is not a SelectionItemData.
			if(selectionData.Parent != -1) return null;

			return parameter;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}


	public class TreeListNodeToContextMenuConverterExtension : MarkupExtension {
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return new TreeListNodeToContextMenuConverter();
		}
	}
}
