// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramDataBindingControllerCustomBindingPropertiesAttribute.
using System;

namespace DevExpress.Diagram.Core.Native {
	[AttributeUsage(AttributeTargets.Class)]
	public class DiagramDataBindingControllerCustomBindingPropertiesAttribute : Attribute {
	}
}
