// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramItemEditUnit.
using System.ComponentModel;

namespace DevExpress.Diagram.Core {
	public class DiagramItemEditUnit {
		DiagramItemEditUnit(PropertyDescriptor property, object value) {
			Property = property;
			Value = value;
		}
		public PropertyDescriptor Property { get; private set; }
		public object Value { get; private set; }
		public static DiagramItemEditUnit CreateEditUnit(PropertyDescriptor property, object value) {
			return new DiagramItemEditUnit(property, value);
		}
	}
}
