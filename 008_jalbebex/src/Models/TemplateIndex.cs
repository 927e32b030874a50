using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	/// <summary>
	/// All members are nullable or reference types, so a fresh instance has every column null.
	/// </summary>
	public class TemplateIndex
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? TemplateId { get; set; }

		public string TemplateCategory { get; set; }

		public string TemplateName { get; set; }
	}
}
