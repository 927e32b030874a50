// Stand-in for the DevExpress class DevExpress.Xpf.Core.ResourceIdAttribute.
using System;

namespace DevExpress.Xpf.Core {
	[AttributeUsage(AttributeTargets.Field)]
	public class ResourceIdAttribute : Attribute {
		public ResourceIdAttribute(Type resourceType) {
			ResourceType = resourceType;
		}
		public Type ResourceType { get; private set; }
	}
}
