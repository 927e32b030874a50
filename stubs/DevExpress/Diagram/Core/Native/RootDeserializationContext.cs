// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.RootDeserializationContext.
using System.Collections.Generic;

namespace DevExpress.Diagram.Core.Native {
	public class RootDeserializationContext {
		readonly List<IDiagramItem> rootItems = new List<IDiagramItem>();
		public IEnumerable<IDiagramItem> RootItems { get { return rootItems; } }
		public void AddItemToRoot(IDiagramItem item) {
			rootItems.Add(item);
		}
		public bool ClearRootItems() {
			rootItems.Clear();
			return true;
		}
	}

	public class DeserializingContainer {
		public DeserializingContainer(RootDeserializationContext context) {
			RootDeserializationContext = context;
		}
		public RootDeserializationContext RootDeserializationContext { get; private set; }
	}
}
