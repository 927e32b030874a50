using System;
using System.Runtime.Serialization;
namespace Jalbebex.Ttg.Engine.Extensions
{
    /// <summary>
    /// Provides extension methods, which extends functionality of exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        #region Methods

        /// <summary>
        /// Preserves the original stack trace of a <see cref="Exception"/> type and returns the <see cref="Exception"/> instance.
        /// </summary>
        /// <param name="exception">The source <see cref="Exception"/> instance.</param>
        /// <returns>A reference to the <see cref="Exception"/> instance, which kept it's original stacktrace information.</returns>
        public static Exception PreserveStackTrace(this Exception exception)
        {
            // Runs the exception's own serialized data back through an ObjectManager so that a
            // later rethrow keeps the trace captured so far.
            var context = new StreamingContext(StreamingContextStates.CrossAppDomain);
            var manager = new ObjectManager(null, context);
            var info = new SerializationInfo(exception.GetType(), new FormatterConverter());

            exception.GetObjectData(info, context);
            // The ID only has to be positive, since RegisterObject rejects zero or negative
            // values.
            manager.RegisterObject(exception, 1 /* arbitrary */, info);
            manager.DoFixups();

            // The same instance is returned, so callers can write "throw
            // ex.PreserveStackTrace();".
            return exception;
        }
        #endregion
    }
}
