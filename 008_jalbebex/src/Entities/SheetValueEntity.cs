using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetValueEntity : Entity<SheetValue>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetValueEntity() { }

		/// <summary>
		/// Row key is SheetId:studentHash:NodeId, so within the school partition a sheet's values
		/// group by student, then by node.
		/// </summary>
		public SheetValueEntity(SheetValue sheetValue)
			: base
			(
				sheetValue,
				string.Concat(sheetValue.SchoolState, Separator, sheetValue.SchoolNumber),
				string.Format("{0:N}{1}{2}{3}{4:N}", sheetValue.SheetId, Separator, Gizmo.Web.Base64.UrlEncode(sheetValue.StudentHash), Separator, sheetValue.NodeId)
			)
		{
			if (sheetValue == null)
				throw new ArgumentNullException(nameof(sheetValue));
		}
	}
}
