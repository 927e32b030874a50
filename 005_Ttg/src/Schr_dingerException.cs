using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Jalbebex.Ttg {
    /// <summary>
    /// Die Ausnahme, die nur in der Debugphase von Nutzen ist.
    /// </summary>
    [Serializable]
    public sealed class SchrödingerException : Exception {
        /// <summary>
        /// Initialisiert eine neue Instanz dieser Ausnahme.
        /// </summary>
        public SchrödingerException() : base("An error occured! No error occured.") {
            }

        /// <summary>
        /// Initialisiert eine neue Instanz dieser Ausnahme.
        /// </summary>
        /// <param name="message">Die Ausnahmemeldung.</param>
        public SchrödingerException(string message) : base(message) {
            }

        /// <summary>
        /// Initialisiert eine neue Instanz dieser Ausnahme.
        /// </summary>
        /// <param name="message">Die Ausnahmemeldung.</param>
        /// <param name="innerException">Die Ausnahmensache.</param>
        public SchrödingerException(string message, Exception innerException) : base(message, innerException) {
            }

        /// <summary>
        /// Initialisiert eine neue Instanz dieser Ausnahme.
        /// </summary>
        /// <param name="info">Die Stream-Eigenschaften.</param>
        /// <param name="context">Der Stream-Kontext.</param>
        protected SchrödingerException(SerializationInfo info, StreamingContext context) : base(info, context) {
            }

        /// <summary>
        /// Löst diese Ausnahme aus.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Throw() {
            // Selbstzerstörung von Programmen
            try {
                // Throw is marked Conditional("DEBUG"), so calls to it disappear from builds that
                // lack that symbol. In a debug build it tries to delete the entry assembly's own
                // file, and any exception from that is rethrown wrapped.
                File.Delete(Assembly.GetEntryAssembly().Location);
                }
            catch (Exception exception) {
                // The original exception is kept as InnerException.
                throw new SchrödingerException("Ein Fehler ist aufgetreten oder auch nicht.", exception);
                }
            }
        }
    }
