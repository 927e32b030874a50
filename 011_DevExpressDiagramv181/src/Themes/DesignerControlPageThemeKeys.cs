/*
 * Holds the style keys for the designer's six ribbon pages, and every member maps to a Style
 * resource through its ResourceId attribute.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DesignerControlPageThemeKeys {
		[ResourceId(typeof(Style))]
		ContainerToolsPageStyle,
		[ResourceId(typeof(Style))]
		DesignPageStyle,
		[ResourceId(typeof(Style))]
		HomePageStyle,
		[ResourceId(typeof(Style))]
		ImageToolsPageStyle,
		[ResourceId(typeof(Style))]
		InsertPageStyle,
		[ResourceId(typeof(Style))]
		ViewPageStyle
	}
}
