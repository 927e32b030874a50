// Stand-in for the DevExpress class DevExpress.Mvvm.DataAnnotations.POCOViewModelAttribute.
using System;

namespace DevExpress.Mvvm.DataAnnotations {
	[AttributeUsage(AttributeTargets.Class)]
	public class POCOViewModelAttribute : Attribute {
		public bool ImplementIDataErrorInfo { get; set; }
	}
}
