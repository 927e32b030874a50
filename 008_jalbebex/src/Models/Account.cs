/*
 * Holds an account record; AccountEntity builds the partition key from SchoolState and
 * SchoolNumber and the row key from AccountId, and Entity stores every other public property as a
 * column.
 */
using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	public class Account
	{
		/// <summary>Primary key component.</summary>
		public string SchoolState { get; set; }

		/// <summary>Primary key component.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Secondary key component.</summary>
		public Guid? AccountId { get; set; }

		/// <summary>
		/// AccountIndexEntity puts a name like this after '*' in its row key.
		/// </summary>
		public string AccountName { get; set; }

		public string DisplayName { get; set; }

		public byte[] PasswordKey { get; set; }

		public byte[] PasswordSalt { get; set; }

		public string PasswordPrf { get; set; }

		public int? PasswordIterationCount { get; set; }

		public byte[] PublicKey { get; set; }

		public byte[] PrivateKeyEncrypted { get; set; }

		/// <summary>
		/// On read, a stored string comes back to this enum through its type converter.
		/// </summary>
		public AccountType? Type { get; set; }

		public int? InsiderLevel { get; set; }

		public DateTime? Created { get; set; }

		public DateTime? FirstUsed { get; set; }

		public DateTime? LastUsed { get; set; }

		public long? RequestSalt { get; set; }

		public long? RequestNonce { get; set; }
	}
}
