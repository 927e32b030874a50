/*
 * Mixes resource types for the toolbox, with Style, Thickness, Size, double and Brush keys.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DiagramToolboxControlThemeKeys {
		[ResourceId(typeof(Style))]
		Background,
		[ResourceId(typeof(Thickness))]
		StencilGroupMargin,
		/// <summary>
		/// Size here is System.Windows.Size, brought in by the System.Windows import.
		/// </summary>
		[ResourceId(typeof(Size))]
		ShapePresenterSize,
		[ResourceId(typeof(double))]
		ShapeDescriptionWidth,
		[ResourceId(typeof(Brush))]
		ToolsAreaBackground,
		[ResourceId(typeof(Brush))]
		StencilsSelectorForeground
	}
}
