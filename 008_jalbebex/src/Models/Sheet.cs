using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	/// <summary>
	/// Stored by SheetEntity in the school partition, keyed by SheetId in 'N' form.
	/// </summary>
	public sealed class Sheet
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? SheetId { get; set; }

		public string SheetName { get; set; }

		public Guid? OwnerAccountId { get; set; }

		public DateTime? Created { get; set; }
	}
}
