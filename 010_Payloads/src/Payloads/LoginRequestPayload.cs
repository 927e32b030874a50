/*
 * Login request that identifies the calling client by device, platform and application name.
 */
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	public sealed class LoginRequestPayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public string DeviceName { get; set; }
		/// <summary>
		/// All three names are plain strings that stay null unless the sender sets them.
		/// </summary>
		public string PlatformName { get; set; }
		public string ApplicationName { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public LoginRequestPayload() {
		}
	}
}
