/*
 * Wraps a SheetResultIndex as a table entity, with the school in the partition key and an
 * index-marked composite of student hash, year, month and subject in the row key.
 */
using System;
using System.Text;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetResultIndexEntity : Entity<SheetResultIndex>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetResultIndexEntity() { }

		/// <summary>
		/// Padding keeps keys in date order as strings: Year 7, Month 3 gives "0007:03". Subject is
		/// URL-safe Base64 of its UTF-8 bytes, so ':' in it cannot split the key; Year and Month
		/// need values or .Value throws.
		/// </summary>
		public SheetResultIndexEntity(SheetResultIndex sheetResultIndex)
			: base
			(
				sheetResultIndex,
				string.Concat(sheetResultIndex.SchoolState, Separator, sheetResultIndex.SchoolNumber),
				string.Concat
				(
					Index, Gizmo.Web.Base64.UrlEncode(sheetResultIndex.StudentHash), Separator,
					sheetResultIndex.Year.Value.ToString().PadLeft(4, '0'), Separator,
					sheetResultIndex.Month.Value.ToString().PadLeft(2, '0'), Separator,
					Gizmo.Web.Base64.UrlEncode(Encoding.UTF8.GetBytes(sheetResultIndex.Subject))
				)
			)
		{
			if (sheetResultIndex == null)
				throw new ArgumentNullException(nameof(sheetResultIndex));
		}
	}
}
