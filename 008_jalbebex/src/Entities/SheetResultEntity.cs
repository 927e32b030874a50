using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetResultEntity : Entity<SheetResult>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetResultEntity() { }

		/// <summary>
		/// Row key holds only the SheetResultId; student, year, month and subject enter a key only
		/// through SheetResultIndexEntity.
		/// </summary>
		public SheetResultEntity(SheetResult sheetResult)
			: base
			(
				sheetResult,
				string.Concat(sheetResult.SchoolState, Separator, sheetResult.SchoolNumber),
				string.Format("{0:N}", sheetResult.SheetResultId)
			)
		{
			if (sheetResult == null)
				throw new ArgumentNullException(nameof(sheetResult));
		}
	}
}
