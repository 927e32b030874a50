/*
 * Holds a sheet result that SheetResultEntity keys by school and SheetResultId; its student hash,
 * year, month and subject are what SheetResultIndexEntity packs into its row key.
 */
using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	public sealed class SheetResult
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? SheetResultId { get; set; }

		public byte[] StudentHash { get; set; }

		public int? Year { get; set; }

		public int? Month { get; set; }

		public string Subject { get; set; }

		public Guid? OwnerAccountId { get; set; }

		public DateTime? Created { get; set; }
	}
}
