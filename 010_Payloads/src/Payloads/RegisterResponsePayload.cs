/*
 * Response to registration that returns the Guid assigned to the new account.
 */
using System;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class RegisterResponsePayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public Guid AccountId { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public RegisterResponsePayload() {
		}
	}
}
