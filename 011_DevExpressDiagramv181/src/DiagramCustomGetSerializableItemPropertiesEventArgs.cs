/*
 * Event arguments for customising which properties of an item type are serialized. Unlike the
 * editable variant, they hold only a type rather than an item instance, together with the property
 * collection and the SerializationKind in effect. All values are fixed at construction. The
 * explicit interface members hand the same values to core code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramCustomGetSerializableItemPropertiesEventArgs : EventArgs, IDiagramCustomGetItemPropertiesEventArgs, IDiagramCustomGetSerializableItemPropertiesEventArgs {
		/// <summary>
		/// Set from the constructor, not from an item; the public getter also implicitly implements
		/// IDiagramCustomGetItemPropertiesEventArgs.ItemType.
		/// </summary>
		public Type ItemType { get; private set; }
		public PropertyDescriptorCollection Properties { get; private set; }
		public SerializationKind SerializationKind { get; private set; }

		public DiagramCustomGetSerializableItemPropertiesEventArgs(Type itemType, PropertyDescriptorCollection properties, SerializationKind serializationKind) {
			ItemType = itemType;
			Properties = properties;
			SerializationKind = serializationKind;
		}
		/// <summary>
		/// Same helper calls as in the editable variant, so proxy descriptors are built the same
		/// way for both events.
		/// </summary>
		public PropertyDescriptor CreateProxyProperty(PropertyDescriptor property, Func<IDiagramItem, object> getObject, IEnumerable<Attribute> additionalAttributes = null) {
			return CustomPropertiesHelper.CreateProxyProperty(property, getObject, additionalAttributes);
		}
		public PropertyDescriptor CreateProxyProperty<TProperty>(string name, Func<IDiagramItem, TProperty> getter, Action<IDiagramItem, TProperty> setter, IEnumerable<Attribute> attributes = null) {
			return CustomPropertiesHelper.CreateProxyProperty(name, getter, setter, attributes);
		}

		/// <summary>
		/// Each explicit member returns the constructor value unchanged, so core and control
		/// handlers read identical data.
		/// </summary>
		Type IDiagramCustomGetSerializableItemPropertiesEventArgs.ItemType { get { return ItemType; } }
		PropertyDescriptorCollection IDiagramCustomGetSerializableItemPropertiesEventArgs.Properties { get { return Properties; } }
		SerializationKind IDiagramCustomGetSerializableItemPropertiesEventArgs.SerializationKind { get { return SerializationKind; } }
	}
}
