// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramPrintPage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Native {
	public class DiagramPrintPage {
		public DiagramPrintPage(Rect bounds, int? index) {
			Bounds = bounds;
			Index = index;
		}
		public Rect Bounds { get; private set; }
		public int? Index { get; private set; }
		public double X { get { return Bounds.X; } }
		public double Y { get { return Bounds.Y; } }
	}

	public class DiagramPrintPages {
		int printFrom, printTo = int.MaxValue;
		readonly List<DiagramPrintPage> pages = new List<DiagramPrintPage>();
		public DiagramPrintPages(IDiagramControl diagram, Size pageSize, ThicknessInfo pageMargin, double scale) : this(new Rect(diagram.PageSize), pageSize, pageMargin, scale) {
		}
		public DiagramPrintPages(Rect area, Size pageSize, ThicknessInfo pageMargin, double scale) {
			var width = Math.Max(1, (pageSize.Width - pageMargin.Left - pageMargin.Right) / scale);
			var height = Math.Max(1, (pageSize.Height - pageMargin.Top - pageMargin.Bottom) / scale);
			int index = 0;
			for(double y = area.Top; y < area.Bottom || index == 0; y += height)
				for(double x = area.Left; x < area.Right || x == area.Left; x += width)
					pages.Add(new DiagramPrintPage(new Rect(x, y, width, height), index++));
		}
		public IEnumerable<DiagramPrintPage> Pages { get { return pages.Where(x => x.Index >= printFrom && x.Index <= printTo); } }
		public void SetPrintRange(int pageFrom, int pageTo) {
			printFrom = pageFrom;
			printTo = pageTo;
		}
	}

	public static class DiagramPageUtils {
		public static DiagramPrintPages CreateDiagramPrintPages(IDiagramControl diagram, Rect availableArea) {
			return new DiagramPrintPages(availableArea, diagram.PageSize, new ThicknessInfo(0), 1d);
		}
	}
}
