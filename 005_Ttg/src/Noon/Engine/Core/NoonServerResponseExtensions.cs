/*
 * Carries the result of one Teamwork server call, together with a status code and, on failure, the
 * exception behind it. Only the success constructor sets Result; the others leave the default of
 * T.
 */
using Jalbebex.Ttg.Noon.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Exceptions;
using System.Net;

namespace Jalbebex.Ttg.Noon.Engine.Core
{
	public sealed class NoonServerResponse<T>
	{

		#region Constructors (4)

        public NoonServerResponse(T result)
        {
            Code = NoonServerResponseCode.Success;
            Result = result;
            Exception = null;
        }

		public NoonServerResponse(NoonServerResponseCode code, WebException webException = null)
		{
			Code = code;
			Result = default(T);
			Exception = webException;
		}

		/// <summary>
		/// A bare WebException is classed as UnknownError.
		/// </summary>
		public NoonServerResponse(WebException webException)
		{
			Code = NoonServerResponseCode.UnknownError;
			Result = default(T);
			Exception = webException;
		}

		/// <summary>
		/// A NoonException maps to InternalError, whose message HandleFailure scans for error
		/// codes.
		/// </summary>
		public NoonServerResponse(NoonException noonException)
		{
			Code = NoonServerResponseCode.InternalError;
			Result = default(T);
			Exception = noonException;
		}

		#endregion Constructors

		#region Properties (3)

		public NoonServerResponseCode Code { get; private set; }

		public System.Exception Exception { get; private set; }

		public T Result { get; private set; }

		#endregion Properties

	}

}
