/*
 * Result codes of a server response; OK is an alias of Success (0).
 */
namespace Jalbebex.Ttg.Noon.Engine.Core
{
	public enum NoonServerResponseCode
	{
		Success = 0,
		OK = Success,
		UnknownError,
		ServiceUnavailable,
		BadRequest,
		BadResponse,
		InternalError
	}
}
