// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.CustomPropertiesHelper.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.Diagram.Core.Native {
	public static class CustomPropertiesHelper {
		public static PropertyDescriptor CreateProxyProperty(PropertyDescriptor property, Func<IDiagramItem, object> getObject, IEnumerable<Attribute> additionalAttributes = null) {
			return new ProxyPropertyDescriptor<object>(property.Name, x => property.GetValue(getObject(x)), (x, v) => property.SetValue(getObject(x), v), property.PropertyType, (additionalAttributes ?? Enumerable.Empty<Attribute>()).ToArray());
		}
		public static PropertyDescriptor CreateProxyProperty<TProperty>(string name, Func<IDiagramItem, TProperty> getter, Action<IDiagramItem, TProperty> setter, IEnumerable<Attribute> attributes = null) {
			return new ProxyPropertyDescriptor<TProperty>(name, getter, setter, typeof(TProperty), (attributes ?? Enumerable.Empty<Attribute>()).ToArray());
		}
		class ProxyPropertyDescriptor<TProperty> : PropertyDescriptor {
			readonly Func<IDiagramItem, TProperty> getter;
			readonly Action<IDiagramItem, TProperty> setter;
			readonly Type propertyType;
			public ProxyPropertyDescriptor(string name, Func<IDiagramItem, TProperty> getter, Action<IDiagramItem, TProperty> setter, Type propertyType, Attribute[] attributes) : base(name, attributes) {
				this.getter = getter;
				this.setter = setter;
				this.propertyType = propertyType;
			}
			public override Type ComponentType { get { return typeof(IDiagramItem); } }
			public override bool IsReadOnly { get { return setter == null; } }
			public override Type PropertyType { get { return propertyType; } }
			public override bool CanResetValue(object component) { return false; }
			public override object GetValue(object component) { return getter((IDiagramItem)component); }
			public override void ResetValue(object component) { }
			public override void SetValue(object component, object value) { setter((IDiagramItem)component, (TProperty)value); }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}
