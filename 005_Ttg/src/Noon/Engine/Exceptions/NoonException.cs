/*
 * Exception type for this module's errors, with the standard constructors; the protected one
 * restores an instance during serialization, which the Serializable attribute requires.
 */
using System;
using System.Runtime.Serialization;

namespace Jalbebex.Ttg.Noon.Engine.Exceptions
{
	[Serializable]
	public class NoonException : Exception
	{
		public NoonException()
		{
		}

		public NoonException(string message) : base(message)
		{
		}

		public NoonException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected NoonException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
