using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class AccountEntity : Entity<Account>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public AccountEntity() { }

		/// <summary>
		/// Partition key is SchoolState:SchoolNumber, so one school's accounts share a partition;
		/// the row key is AccountId as 32 hex digits without hyphens.
		/// </summary>
		public AccountEntity(Account account)
			: base
			(
				account,
				string.Concat(account.SchoolState, Separator, account.SchoolNumber),
				string.Format("{0:N}", account.AccountId)
			)
		{
			if (account == null)
				throw new ArgumentNullException(nameof(account));
		}
	}
}
