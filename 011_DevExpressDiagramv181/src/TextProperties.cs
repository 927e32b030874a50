/*
 * Provides an inheritable attached TextAlignment property: a value set on a container flows down
 * the element tree, and on each element whose value changes it is copied into
 * TextBlock.TextAlignment.
 */
using System.Windows;
using System.Windows.Controls;
namespace DevExpress.Xpf.Diagram {
	public static class TextProperties {
		public static TextAlignment GetTextAlignment(DependencyObject obj) {
			return (TextAlignment)obj.GetValue(TextAlignmentProperty);
		}
		public static void SetTextAlignment(DependencyObject obj, TextAlignment value) {
			obj.SetValue(TextAlignmentProperty, value);
		}

#pragma warning disable 1591
		/// <summary>
		/// The default is TextBlock's own TextAlignment default, so an unset value matches a plain
		/// TextBlock.
		/// </summary>
		public static readonly DependencyProperty TextAlignmentProperty =
			DependencyProperty.RegisterAttached("TextAlignment", typeof(TextAlignment), typeof(TextProperties),
			new FrameworkPropertyMetadata(TextBlock.TextAlignmentProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, OnChanged));
		static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TextBlock.SetTextAlignment(d, (TextAlignment)e.NewValue);
		}
#pragma warning restore 1591
	}
}
