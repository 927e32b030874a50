/*
 * Plain model, not a Payload, that summarises one account for GetAccountListResponsePayload.
 */
using System;
using Jalbebex.Gizmo.Storage;

namespace Jalbebex.Copernicus.Core.Payloads.Models {
	public sealed class AccountDescription {
		public Guid AccountId { get; set; }
		public string DisplayName { get; set; }
		public AccountType AccountType { get; set; }

		public AccountDescription() {
		}
	}
}
