/*
 * Response body that returns a list of accounts, each summarised by an AccountDescription.
 */
using System.Collections.Generic;
using Jalbebex.Copernicus.Core.Payloads.Models;
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Copernicus.Core.Payloads {
	/// <summary>
	/// The constructor leaves Accounts null, so readers should handle an unset list as well as an
	/// empty one.
	/// </summary>
	public sealed class GetAccountListResponsePayload
		: Payload {
		//--------
		//-- REFERENCE: Properties (Public)
		//--------

		public IEnumerable<AccountDescription> Accounts { get; set; }

		//--------
		//-- REFERENCE: Constructors
		//--------

		public GetAccountListResponsePayload() {
		}
	}
}
