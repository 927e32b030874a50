using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	/// <summary>
	/// Gives Visible only when the bound FKState equals the configured FKState, and Collapsed
	/// otherwise.
	/// </summary>
	public class FKStateToVisibilityConverter : IValueConverter {

		/// <summary>
		/// Set from markup through the extension. Until it is set, it holds the enum's default
		/// value.
		/// </summary>
		public SelectionItemData.FKState FKState { get; set; }

		#region Implementation of IValueConverter

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Null gives Collapsed. A non-null value that is not an FKState throws
			// InvalidCastException during unboxing.
			return value == null ? Visibility.Collapsed : ((SelectionItemData.FKState)value == FKState) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}

		#endregion
	}

	public class FKStateToVisibilityConverterExtension : MarkupExtension {
		/// <summary>
		/// Copied into each new converter, so markup can choose the state to match, for example
		/// FKState=ForeignKey.
		/// </summary>
		public SelectionItemData.FKState FKState { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return new FKStateToVisibilityConverter() { FKState = FKState };
		}
	}
}
