// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.StoreAsCloneableAttribute.
using System;

namespace DevExpress.Diagram.Core.Native {
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public class StoreAsCloneableAttribute : Attribute {
	}
}
