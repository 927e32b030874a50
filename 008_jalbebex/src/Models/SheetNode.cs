using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	public sealed class SheetNode
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? SheetId { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? NodeId { get; set; }


		/// <summary>
		/// TypeId, ParentId and Index are not nullable, so a row lacking these columns loads them
		/// as defaults rather than null.
		/// </summary>
		public Guid TypeId { get; set; }

		public Guid ParentId { get; set; }

		public int Index { get; set; }

		public byte[] Content { get; set; }
	}
}
