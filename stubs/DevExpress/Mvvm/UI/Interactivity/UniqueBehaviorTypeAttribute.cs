// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Interactivity.UniqueBehaviorTypeAttribute.
using System;

namespace DevExpress.Mvvm.UI.Interactivity {
	[AttributeUsage(AttributeTargets.Class)]
	public class UniqueBehaviorTypeAttribute : Attribute {
	}
}
