/*
 * Error result that replies 400 Bad Request and carries InvalidJsonContent in the x-s-error-code
 * header through ErrorCodeResult.
 */
using Jalbebex.Gizmo.Web.Results;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Jalbebex.Gizmo.Web.Results.Errors
{ 
    [SuppressMessage("Microsoft.Design", "CA1063: Implement IDisposable correctly", Justification = "Dispose is inherited.")]
    public class InvalidJsonContentResult : ErrorCodeResult
    {
        public InvalidJsonContentResult() : base(HttpStatusCode.BadRequest, ErrorCodes.InvalidJsonContent)
        {
        }
    }
}
