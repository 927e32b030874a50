/*
 * Gives the diagram print preview's document viewer the zoom steps in
 * PrintPreviewControl.PredefinedZoomValues as its default zoom levels.
 */
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Diagram.Native {
	public class BehaviorProvider : DevExpress.Xpf.DocumentViewer.BehaviorProvider {
		protected override System.Collections.Generic.List<double> DefaultZoomLevels {
			get { return PrintPreviewControl.PredefinedZoomValues; }
		}
		public BehaviorProvider() { }
	}
}
