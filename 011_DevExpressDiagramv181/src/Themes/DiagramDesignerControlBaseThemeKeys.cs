/*
 * Provides Style keys for the designer's base controls: auto size, connector type, container
 * padding, image tool settings, page orientation and size, panes and the relayout commands. Every
 * member name ends in StyleBase.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DiagramDesignerControlBaseThemeKeys {
		[ResourceId(typeof(Style))]
		AutoSizeStyleBase,
		[ResourceId(typeof(Style))]
		ChangeConnectorTypeStyleBase,
		[ResourceId(typeof(Style))]
		ContainerHeaderPaddingStyleBase,
		[ResourceId(typeof(Style))]
		ContainerPaddingStyleBase,
		[ResourceId(typeof(Style))]
		ImageToolsRotateStyleBase,
		[ResourceId(typeof(Style))]
		ImageToolsSetImageScaleStyleBase,
		[ResourceId(typeof(Style))]
		ImageToolsStretchModeStyleBase,
		[ResourceId(typeof(Style))]
		PageOrientationStyleBase,
		[ResourceId(typeof(Style))]
		PageSizeStyleBase,
		[ResourceId(typeof(Style))]
		PanesStyleBase,
		/// <summary>
		/// The ReLayout keys include a plain form and a Parts form, plus header style keys for each
		/// layout kind: circular, mind map tree, tip over tree and tree.
		/// </summary>
		[ResourceId(typeof(Style))]
		ReLayoutPartsStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutCircularHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutMindMapTreeHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutPartsMindMapTreeHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutPartsTipOverTreeHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutPartsTreeHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutSugiyamaStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutTipOverTreeHeaderStyleBase,
		[ResourceId(typeof(Style))]
		ReLayoutTreeStyleBase
	}
}
