using System;
using System.Runtime.Serialization;

using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Engine.IO
{
    /// <summary>
    /// Carries only a message and an inner exception. The protected constructor lets instances be
    /// deserialized.
    /// </summary>
    [Serializable]
    public class AssemblyResolveException : Exception
    {
        public AssemblyResolveException()
        {
        }

        public AssemblyResolveException(string message)
            : base(message)
        {
        }

        public AssemblyResolveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AssemblyResolveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Same constructor set as AssemblyResolveException, with no extra data.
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

        protected InvalidStateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Sealed, so the serialization constructor stays protected only for the base class pattern.
    /// </summary>
    [Serializable]
    public sealed class PathNotValidException : Exception
    {
        /// <summary>
        /// Without an argument, the message is the localized Strings.PathNotValid text.
        /// </summary>
        public PathNotValidException()
            : base(Strings.PathNotValid)
        {
        }

        public PathNotValidException(string message)
            : base(message)
        {
        }

        public PathNotValidException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of this class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data of the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The info parameter is null.</exception>
        /// <exception cref="SerializationException">The class name is null or HResult is zero (0).</exception>
        protected PathNotValidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
