using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetIndexEntity : Entity<SheetIndex>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetIndexEntity() { }
		
		/// <summary>
		/// Row key is '*' plus the sheet name, so name rows sit in the school partition apart from
		/// GUID-keyed sheet rows.
		/// </summary>
		public SheetIndexEntity(SheetIndex sheetIndex)
			: base
			(
				sheetIndex,
				string.Concat(sheetIndex.SchoolState, Separator, sheetIndex.SchoolNumber),
				string.Concat(Index, sheetIndex.SheetName)
			)
		{
			if (sheetIndex == null)
				throw new ArgumentNullException(nameof(sheetIndex));
		}
	}
}
