using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Writes the events of the application into its log file.
    /// </summary>
    public static class Event
    {
        private const string LogFileName = "Ttg.log";
        private static readonly object LockObject = new object();

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="exception"> The exception. </param>
        /// <param name="isHandled"> Specifies whether the exception has been handled by the caller. </param>
        public static void LogException(Exception exception, bool isHandled = false)
        {
            if (exception == null)
            {
                return;
            }

            var text = new StringBuilder();
            text.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, isHandled ? "Behandelter Fehler" : "Fehler");
            text.AppendLine();
            text.AppendLine(exception.ToString());
            Trace.WriteLine(text.ToString());

            try
            {
                lock (LockObject)
                {
                    File.AppendAllText(Path.Combine(Folder.DynamicData, LogFileName), text.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // The log must never be the cause of another error.
            }
        }
    }
}
