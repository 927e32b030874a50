/*
 * Exception type that carries only a message and is marked serializable.
 */
using System;

namespace Jalbebex.Deployment.Installer.Exceptions
{
    [Serializable]
    public class InvalidStateException : Exception
    {
        public InvalidStateException(string message)
            : base(message)
        {
        }
    }
}
