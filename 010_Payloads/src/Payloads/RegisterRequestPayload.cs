/*
 * Registration request carrying the account and display names, password derivation data and a
 * public and encrypted private key.
 */
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	/// <summary>
	/// Unlike the other payloads here, this class is not sealed, so it can be subclassed.
	/// </summary>
	public class RegisterRequestPayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public string AccountName { get; set; }
		public string DisplayName { get; set; }

		/// <summary>
		/// RequestLoginResponsePayload sends back the same salt, PRF and iteration count fields.
		/// </summary>
		public byte[] PasswordKey { get; set; }
		public byte[] PasswordSalt { get; set; }
		public string PasswordPrf { get; set; }
		public int PasswordIterationCount { get; set; }

		/// <summary>
		/// The public key is sent as is, while the private key is only sent encrypted.
		/// </summary>
		public byte[] PublicKey { get; set; }
		public byte[] PrivateKeyEncrypted { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public RegisterRequestPayload() {
		}
	}
}
