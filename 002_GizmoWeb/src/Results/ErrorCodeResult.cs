/*
 * Base for error responses that send a status code and, when set, the error code in the
 * x-s-error-code header, which AuthenticatedJalbebexService reads back into
 * JalbebexServiceException.
 */
using Microsoft.AspNetCore.Mvc;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Jalbebex.Gizmo.Web.Results
{
    [SuppressMessage("Microsoft.Design", "CA1063: Implement IDisposable correctly", Justification = "Dispose is inherited.")]
    public abstract class ErrorCodeResult : StatusCodeResult
    {
        protected ErrorCodeResult(HttpStatusCode stausCode, string errorCode)
            : base((int)stausCode)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }

        public override void ExecuteResult(ActionContext context)
        {
            // The header is added before the base writes the status.
            if (ErrorCode != null)
                context.HttpContext.Response.Headers.Add("x-s-error-code", ErrorCode);

            base.ExecuteResult(context);
        }
    }
}
