/*
 * Describes one page as an immutable position, size and index, plus the padding it inherits, all
 * set only by the constructors.
 */
using DevExpress.Diagram.Core.Native;
using DevExpress.Utils;
using System;
namespace DevExpress.Xpf.Diagram {
	using Thickness = System.Windows.Thickness;
	using Rect = System.Windows.Rect;
	public class PageInfo : BackgroundInfo {
		public int Index { get; private set; }
		public double Left { get; private set; }
		public double Top { get; private set; }
		public double Width { get; private set; }
		public double Height { get; private set; }
		public PageInfo(double left, double top, double width, double height, Thickness padding, int index)
			: base(padding) {
			Left = left;
			Top = top;
			Width = width;
			Height = height;
			Index = index;
		}
		/// <summary>
		/// Unpacks a WPF Rect into the same fields; for example, Rect(10, 20, 300, 400) gives Left
		/// 10, Top 20, Width 300 and Height 400.
		/// </summary>
		public PageInfo(Rect rect, Thickness padding, int index)
			: this(rect.Left, rect.Top, rect.Width, rect.Height, padding, index) { }
	}
}
