using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SheetNodeEntity : Entity<SheetNode>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SheetNodeEntity() { }

		/// <summary>
		/// Row key is SheetId:NodeId, so one sheet's nodes sort together and can be read with a
		/// row-key range starting at "SheetId:".
		/// </summary>
		public SheetNodeEntity(SheetNode sheetNode)
			: base
			(
				sheetNode,
				string.Concat(sheetNode.SchoolState, Separator, sheetNode.SchoolNumber),
				string.Format("{0:N}{1}{2:N}", sheetNode.SheetId, Separator, sheetNode.NodeId)
			)
		{
			if (sheetNode == null)
				throw new ArgumentNullException(nameof(sheetNode));
		}
	}
}
