using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	/// <summary>
	/// SheetValueEntity puts StudentHash in the row key, between SheetId and NodeId, not in the
	/// partition key.
	/// </summary>
	public sealed class SheetValue
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Primary key component.</summary>
		public byte[] StudentHash { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? SheetId { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? NodeId { get; set; }

		public byte[] Content { get; set; }
	}
}
