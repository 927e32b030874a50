// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramContentItem.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramContentItem : DiagramItem {
		/// <summary>
		/// A plain property in this stub, unlike DevExpress, where Content is a dependency
		/// property.
		/// </summary>
		public object Content { get; set; }
		protected sealed override DiagramItemController CreateItemController() {
			return CreateContentItemController();
		}
		protected virtual DiagramContentItemController CreateContentItemController() {
			return new DiagramContentItemController(this);
		}
		public IEnumerable<IDiagramConnector> IncomingConnectors {
			get {
				var diagram = GetDiagram();
				if(diagram == null)
					return Enumerable.Empty<IDiagramConnector>();
				return diagram.Items.SelectMany(x => x.GetSelfAndChildren()).OfType<IDiagramConnector>().Where(x => x.EndItem == this).ToArray();
			}
		}
	}
}
