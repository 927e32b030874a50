/*
 * Login response that reports the account's type and a numeric salt for the request.
 */
using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class LoginResponsePayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public AccountType AccountType { get; set; }

		/// <summary>
		/// RequestSalt is a 64-bit value that stays 0 if it is never assigned.
		/// </summary>
		public long RequestSalt { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public LoginResponsePayload() {
		}
	}
}
