/*
 * Raised by the API client when a call returns a non-success status; it carries that HTTP status
 * and the server's error code. GetObjectData and the protected constructor write and read both
 * values by property name, so the two must stay in step. Constructors that take no status leave
 * StatusCode at 0 and ErrorCode null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Jalbebex.Gizmo.Web.Exceptions
{
    [Serializable]
    public class JalbebexServiceException : Exception
    {
        public JalbebexServiceException()
        {
        }

        public JalbebexServiceException(string message, HttpStatusCode statusCode, string errorCode)
            : base(message)
        {
            this.StatusCode = statusCode;
            this.ErrorCode = errorCode;
        }

        public JalbebexServiceException(string message)
            : base(message)
        {
        }

        public JalbebexServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored as an int and read back with GetInt32, then cast to HttpStatusCode.
            info.AddValue(nameof(StatusCode), (int)StatusCode);
            info.AddValue(nameof(ErrorCode), ErrorCode);

            base.GetObjectData(info, context);
        }

        protected JalbebexServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            StatusCode = (HttpStatusCode)info.GetInt32(nameof(StatusCode));
            ErrorCode = info.GetString(nameof(ErrorCode));
        }

        public HttpStatusCode StatusCode { get; }
        public string ErrorCode { get; }
    }
}
