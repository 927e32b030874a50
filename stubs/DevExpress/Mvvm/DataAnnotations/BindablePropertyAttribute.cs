// Stand-in for the DevExpress class DevExpress.Mvvm.DataAnnotations.BindablePropertyAttribute.
using System;

namespace DevExpress.Mvvm.DataAnnotations {
	[AttributeUsage(AttributeTargets.Property)]
	public class BindablePropertyAttribute : Attribute {
		public BindablePropertyAttribute() : this(true) {
		}
		public BindablePropertyAttribute(bool isBindable) {
			IsBindable = isBindable;
		}
		public bool IsBindable { get; private set; }
		public string OnPropertyChangedMethodName { get; set; }
		public string OnPropertyChangingMethodName { get; set; }
	}
}
