// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.RootDeserializationContext.
using System;
using System.Collections.Generic;

namespace DevExpress.Diagram.Core.Native {
	public class RootDeserializationContext {
		readonly List<IDiagramItem> rootItems = new List<IDiagramItem>();
		readonly Func<bool> clearRootItems;
		readonly Func<IDiagramItem, bool> addItemToRoot;
		public RootDeserializationContext() {
		}
		public RootDeserializationContext(Func<bool> clearRootItems, Func<IDiagramItem, bool> addItemToRoot, Func<System.ComponentModel.PropertyDescriptor, object, bool> setProperty, Func<System.ComponentModel.PropertyDescriptor, object, bool> clearProperty, Action<IDiagramConnector, IDiagramItem, ConnectorPointType> setConnectorPoint) {
			this.clearRootItems = clearRootItems;
			this.addItemToRoot = addItemToRoot;
			SetProperty = setProperty;
			ClearProperty = clearProperty;
			SetConnectorPoint = setConnectorPoint;
		}
		public Func<System.ComponentModel.PropertyDescriptor, object, bool> SetProperty { get; private set; }
		public Func<System.ComponentModel.PropertyDescriptor, object, bool> ClearProperty { get; private set; }
		public Action<IDiagramConnector, IDiagramItem, ConnectorPointType> SetConnectorPoint { get; private set; }
		public IEnumerable<IDiagramItem> RootItems { get { return rootItems; } }
		public void AddItemToRoot(IDiagramItem item) {
			rootItems.Add(item);
			if(addItemToRoot != null)
				addItemToRoot(item);
		}
		public bool ClearRootItems() {
			rootItems.Clear();
			return clearRootItems == null || clearRootItems();
		}
	}

	public class DeserializingContainer {
		public DeserializingContainer(RootDeserializationContext context) {
			RootDeserializationContext = context;
		}
		public RootDeserializationContext RootDeserializationContext { get; private set; }
	}
}
