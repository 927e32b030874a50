/*
 * Gives each ribbon page group of the diagram designer its own style key, and the attribute on
 * each key ties it to a WPF Style resource.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	/// <summary>
	/// Members get implicit values counting from zero in declaration order, so inserting or
	/// reordering one renumbers every key after it.
	/// </summary>
	public enum DesignerControlPageGroupThemeKeys {
		[ResourceId(typeof(Style))]
		ArrangeGroupStyle,
		[ResourceId(typeof(Style))]
		ClipboardRibbonGroupStyle,
		[ResourceId(typeof(Style))]
		ContainerSizeGroupStyle,
		[ResourceId(typeof(Style))]
		ContainerStylesGroupStyle,
		[ResourceId(typeof(Style))]
		DiagramPartsRibbonGroupStyle,
		[ResourceId(typeof(Style))]
		FontRibbonGroupStyle,
		[ResourceId(typeof(Style))]
		ImageToolsArrangeGroupStyle,
		[ResourceId(typeof(Style))]
		ImageToolsImagePictureGroupStyle,
		[ResourceId(typeof(Style))]
		LayoutGroupStyle,
		[ResourceId(typeof(Style))]
		OptionsGroupStyle,
		[ResourceId(typeof(Style))]
		PageSetupGroupStyle,
		[ResourceId(typeof(Style))]
		ShapeStylesGroupStyle,
		[ResourceId(typeof(Style))]
		ShowGroupStyle,
		[ResourceId(typeof(Style))]
		TextToolsGroupStyle,
		[ResourceId(typeof(Style))]
		ThemesGroupStyle,
		[ResourceId(typeof(Style))]
		ToolsGroupStyle,
		[ResourceId(typeof(Style))]
		ZoomGroupStyle
	}
}
