/*
 * Request body that names, by its Guid, the one account to delete, sent as a Payload with no other
 * fields.
 */
using System;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class DeleteAccountRequestPayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public Guid AccountId { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public DeleteAccountRequestPayload() {
		}
	}
}
