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
	}

	public class DiagramPagesInfo {
		public DiagramPagesInfo(IEnumerable<DiagramPrintPage> pages) {
			Pages = pages.ToArray();
		}
		public IEnumerable<DiagramPrintPage> Pages { get; private set; }
	}

	public class DiagramPrintPages {
		int printFrom, printTo = int.MaxValue;
		readonly List<Rect> pages = new List<Rect>();
		public DiagramPrintPages(IDiagramControl diagram, Size pageSize, ThicknessInfo pageMargin, double scale) : this(new Rect(diagram.PageSize), pageSize, pageMargin, scale) {
		}
		public DiagramPrintPages(Rect area, Size pageSize, ThicknessInfo pageMargin, double scale) {
			var width = Math.Max(1, (pageSize.Width - pageMargin.Left - pageMargin.Right) / scale);
			var height = Math.Max(1, (pageSize.Height - pageMargin.Top - pageMargin.Bottom) / scale);
			for(double y = area.Top; y < area.Bottom || pages.Count == 0; y += height)
				for(double x = area.Left; x < area.Right || x == area.Left; x += width)
					pages.Add(new Rect(x, y, width, height));
		}
		public IEnumerable<Rect> Pages { get { return pages.Where((x, i) => i >= printFrom && i <= printTo); } }
		public int TotalPageCount { get { return Pages.Count(); } }
		public void SetPrintRange(int pageFrom, int pageTo) {
			printFrom = Math.Max(0, pageFrom - 1);
			printTo = pageTo - 1;
		}
	}

	public static class DiagramPageUtils {
		public static DiagramPagesInfo CreateDiagramPrintPages(IDiagramControl diagram, Rect availableArea) {
			return new DiagramPagesInfo(new DiagramPrintPages(availableArea, diagram.PageSize, new ThicknessInfo(0), 1d).Pages.Select((x, i) => new DiagramPrintPage(x, i)));
		}
	}
}
