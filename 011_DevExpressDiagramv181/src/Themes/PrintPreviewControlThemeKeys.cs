/*
 * Collects theme keys for the diagram print preview. These are styles for its print, page setup,
 * zoom, best fit and close buttons and its zoom selector, plus templates for the ribbon, document
 * presenter, pages and window.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum PrintPreviewControlThemeKeys {
		[ResourceId(typeof(Style))]
		PrintButtonStyle,
		[ResourceId(typeof(Style))]
		QuickPrintButtonStyle,
		[ResourceId(typeof(Style))]
		PageSetupButtonStyle,
		[ResourceId(typeof(Style))]
		ZoomInButtonStyle,
		[ResourceId(typeof(Style))]
		ZoomOutButtonStyle,
		[ResourceId(typeof(Style))]
		ZoomButtonStyle,
		[ResourceId(typeof(Style))]
		ZoomSelectorStyle,
		[ResourceId(typeof(Style))]
		ZoomSelectorItemStyle,
		[ResourceId(typeof(Style))]
		BestFitButtonStyle,
		[ResourceId(typeof(Style))]
		CloseButtonStyle,
		[ResourceId(typeof(ControlTemplate))]
		RibbonTemplate,
		[ResourceId(typeof(ControlTemplate))]
		DocumentPresenterTemplate,
		[ResourceId(typeof(Style))]
		DocumentPresenterControlStyle,
		[ResourceId(typeof(ControlTemplate))]
		ItemsControlTemplate,
		[ResourceId(typeof(ControlTemplate))]
		PageTemplate,
		/// <summary>
		/// This is the only DataTemplate key here, and the rest are Style or ControlTemplate keys.
		/// </summary>
		[ResourceId(typeof(DataTemplate))]
		PageControlItemTemplate,
		/// <summary>
		/// C# allows the comma after the last member, and it adds no member.
		/// </summary>
		[ResourceId(typeof(ControlTemplate))]
		WindowTemplate,
	}
}
