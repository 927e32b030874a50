// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Interactivity.TargetTypeAttribute.
using System;

namespace DevExpress.Mvvm.UI.Interactivity {
	[AttributeUsage(AttributeTargets.Class)]
	public class TargetTypeAttribute : Attribute {
		public TargetTypeAttribute(Type targetType) {
			TargetType = targetType;
		}
		public Type TargetType { get; private set; }
	}
}
