using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	/// <summary>
	/// Keyed by '*' plus AccountName; AccountId is stored as an ordinary column.
	/// </summary>
	public class AccountIndex
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? AccountId { get; set; }

		public string AccountName { get; set; }
	}
}
