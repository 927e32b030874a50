// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ItemContentPropertyAttribute.
using System;
using DevExpress.Xpf.Bars;

namespace DevExpress.Diagram.Core.Native {
	[AttributeUsage(AttributeTargets.Class)]
	public class ItemContentPropertyAttribute : Attribute {
		public ItemContentPropertyAttribute(string propertyName) {
			PropertyName = propertyName;
		}
		public string PropertyName { get; private set; }
	}
}
