using System;
using System.Runtime.Serialization;

namespace Jalbebex.Gizmo.Framework.Exceptions
{
    /// <summary>
    /// The exception that is thrown when data or an object is in a state that must not occur.
    /// </summary>
    [Serializable]
    public class InvalidStateException : Exception
    {
        public InvalidStateException()
        {
        }

        public InvalidStateException(string message)
            : base(message)
        {
        }

        public InvalidStateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor. The [Serializable] exception needs it to be rebuilt from
        /// serialized data; it only forwards to the base class.
        /// </summary>
        protected InvalidStateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
