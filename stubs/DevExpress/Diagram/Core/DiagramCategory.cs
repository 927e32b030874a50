// Stand-in for the DevExpress enum DevExpress.Diagram.Core.DiagramCategory.
using System;
using System.ComponentModel;

namespace DevExpress.Diagram.Core {
	public enum DiagramCategory {
		Appearance,
		Behavior,
		Data,
		Layout
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DiagramCategoryAttribute : CategoryAttribute {
		public DiagramCategoryAttribute(DiagramCategory category) : base(category.ToString()) {
		}
	}
}
