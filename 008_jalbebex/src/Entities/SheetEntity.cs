using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetEntity : Entity<Sheet>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetEntity() { }

		/// <summary>
		/// School partition, with the SheetId in 32-digit 'N' form as row key, the same layout as
		/// accounts.
		/// </summary>
		public SheetEntity(Sheet sheet)
			: base
			(
				sheet,
				string.Concat(sheet.SchoolState, Separator, sheet.SchoolNumber),
				string.Format("{0:N}", sheet.SheetId)
			)
		{
			if (sheet == null)
				throw new ArgumentNullException(nameof(sheet));
		}
	}
}
