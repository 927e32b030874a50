/*
 * Defines theme keys for the diagram control's canvas and page backgrounds, the page setup window,
 * the properties panel, the property grid and the dock layout manager. The keys point at Style,
 * ControlTemplate or DataTemplate resources, and System.Windows.Controls supplies ControlTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DiagramControlThemeKeys {
		[ResourceId(typeof(Style))]
		DiagramControlBackground,
		[ResourceId(typeof(ControlTemplate))]
		BackgroundTemplate,
		[ResourceId(typeof(Style))]
		PageBackground,
		[ResourceId(typeof(Style))]
		PrintPageBackground,
		[ResourceId(typeof(ControlTemplate))]
		PageBackgroundTemplate,
		[ResourceId(typeof(ControlTemplate))]
		PageSetupTemplate,
		/// <summary>
		/// Several keys come as a Style key and a matching StyleBase key, which name two separate
		/// resources.
		/// </summary>
		[ResourceId(typeof(Style))]
		PageSetupWindowStyleBase,
		[ResourceId(typeof(Style))]
		PageSetupWindowStyle,
		[ResourceId(typeof(DataTemplate))]
		PropertiesPanelContentTemplate,
		[ResourceId(typeof(Style))]
		PropertyGridStyleBase,
		[ResourceId(typeof(Style))]
		PropertyGridStyle,
		[ResourceId(typeof(Style))]
		DockLayoutManagerStyleBase,
		[ResourceId(typeof(Style))]
		DockLayoutManagerStyle
	}
}
