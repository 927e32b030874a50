/*
 * Event arguments for customising which properties of one diagram item can be edited. They carry
 * the item and the property collection that handlers adjust, plus helpers that build proxy
 * descriptors. The explicit interface members expose the same data to core code, with the item
 * converted through ToCoreItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramCustomGetEditableItemPropertiesEventArgs : EventArgs, IDiagramCustomGetItemPropertiesEventArgs, IDiagramCustomGetEditableItemPropertiesEventArgs {
		public DiagramItem Item { get; private set; }
		public PropertyDescriptorCollection Properties { get; private set; }

		public DiagramCustomGetEditableItemPropertiesEventArgs(DiagramItem item, PropertyDescriptorCollection properties) {
			Item = item;
			Properties = properties;
		}
		/// <summary>
		/// Passes straight to CustomPropertiesHelper; the getObject delegate is what picks the
		/// object the wrapped descriptor reads from.
		/// </summary>
		public PropertyDescriptor CreateProxyProperty(PropertyDescriptor property, Func<IDiagramItem, object> getObject, IEnumerable<Attribute> additionalAttributes = null) {
			return CustomPropertiesHelper.CreateProxyProperty(property, getObject, additionalAttributes);
		}
		public PropertyDescriptor CreateProxyProperty<TProperty>(string name, Func<IDiagramItem, TProperty> getter, Action<IDiagramItem, TProperty> setter, IEnumerable<Attribute> attributes = null) {
			return CustomPropertiesHelper.CreateProxyProperty(name, getter, setter, attributes);
		}

		/// <summary>
		/// Uses the item's runtime type, so a subclass of DiagramItem reports the subclass; this
		/// throws if Item is null.
		/// </summary>
		Type IDiagramCustomGetItemPropertiesEventArgs.ItemType { get { return Item.GetType(); } }
		/// <summary>
		/// Core handlers see the converted item, while the control's own handlers see the
		/// DiagramItem itself.
		/// </summary>
		IDiagramItem IDiagramCustomGetEditableItemPropertiesEventArgs.Item { get { return Item.ToCoreItem(); } }
		PropertyDescriptorCollection IDiagramCustomGetEditableItemPropertiesEventArgs.Properties { get { return Properties; } }
	}
}
