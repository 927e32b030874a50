/*
 * Request that changes the type of the account named by its Guid.
 */
using System;
using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class SetAccountTypeRequestPayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public Guid AccountId { get; set; }

		/// <summary>
		/// NewAccountType holds the type to assign, using the same AccountType that
		/// LoginResponsePayload reports.
		/// </summary>
		public AccountType NewAccountType { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public SetAccountTypeRequestPayload() {
		}
	}
}
