using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class AccountIndexEntity : Entity<AccountIndex>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public AccountIndexEntity() { }

		/// <summary>
		/// Shares the account partition; the row key is '*' plus the account name, which never
		/// matches an AccountId key, since 'N' GUIDs contain only hex digits.
		/// </summary>
		public AccountIndexEntity(AccountIndex accountIndex)
			: base
			(
				accountIndex,
				string.Concat(accountIndex.SchoolState, Separator, accountIndex.SchoolNumber),
				string.Concat(Index, accountIndex.AccountName)
			)
		{
			if (accountIndex == null)
				throw new ArgumentNullException(nameof(accountIndex));
		}
	}
}
