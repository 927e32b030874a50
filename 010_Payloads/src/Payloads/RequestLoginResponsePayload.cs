/*
 * Response that returns an account Guid, possibly absent, together with that account's password
 * salt, PRF and iteration count.
 */
using System;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class RequestLoginResponsePayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public Guid? AccountId { get; set; }

		/// <summary>
		/// These fields mirror the ones sent in RegisterRequestPayload.
		/// </summary>
		public byte[] PasswordSalt { get; set; }
		public string PasswordPrf { get; set; }
		public int PasswordIterationCount { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public RequestLoginResponsePayload() {
		}
	}
}
