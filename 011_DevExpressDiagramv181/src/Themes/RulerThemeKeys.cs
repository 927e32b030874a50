/*
 * Declares ruler theme keys: six Brush keys plus two double keys for the scale font size and the
 * size.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum RulerThemeKeys {
		[ResourceId(typeof(Brush))]
		Shadow,
		[ResourceId(typeof(Brush))]
		Foreground,
		[ResourceId(typeof(Brush))]
		HorizontalBackground,
		[ResourceId(typeof(Brush))]
		VerticalBackground,
		[ResourceId(typeof(Brush))]
		BorderBrush,
		[ResourceId(typeof(Brush))]
		TickBrush,
		[ResourceId(typeof(double))]
		ScaleFontSize,
		/// <summary>
		/// This key is tagged double, unlike the Size struct used by the toolbox keys.
		/// </summary>
		[ResourceId(typeof(double))]
		Size
	}
}
