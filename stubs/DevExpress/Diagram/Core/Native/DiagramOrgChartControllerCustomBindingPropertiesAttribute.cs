// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramOrgChartControllerCustomBindingPropertiesAttribute.
using System;

namespace DevExpress.Diagram.Core.Native {
	[AttributeUsage(AttributeTargets.Class)]
	public class DiagramOrgChartControllerCustomBindingPropertiesAttribute : Attribute {
	}
}
