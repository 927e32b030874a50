using Jalbebex.Ttg.Text.Resources;
using System;
using System.Runtime.Serialization;
namespace Jalbebex.Ttg.Engine.DataLayer
{
    /// <summary>
    /// Represents the exception that is thrown when an invalid response is recieved from a server.
    /// </summary>
    [Serializable]
    public sealed class InvalidResponseException : System.Exception
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidResponseException"/> class.
        /// </summary>
        public InvalidResponseException()
            : base(Strings.ServerInvalidResponse)
        {
        }

        /// <summary>
        /// Initializes a new instance of the System.Exception class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public InvalidResponseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the System.Exception class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference
        /// (Nothing in Visual Basic) if no inner exception is specified.</param>
        public InvalidResponseException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the System.Exception class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected InvalidResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
