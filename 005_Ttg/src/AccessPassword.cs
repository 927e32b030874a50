using System.Data.OleDb;
using System.Linq;

using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.DataAccessLayer;

namespace Jalbebex.Ttg {
    /// <summary>
    /// Enthält Methoden für den Umgang mit Verschlüsselungspasswörtern überprüft werden.
    /// </summary>
    public static class AccessPassword {
        /// <summary>
        /// Gibt an, ob das Verschlüsselungspasswort seit dem Upgrade geändert wurde.
        /// </summary>
        public static bool HasChanged { get; private set; }

        /// <summary>
        /// Ermittelt, ob eine Anwendungsversion 11, 12 oder 14 ein Verschlüsselungspasswort hat.
        /// </summary>
        /// <param name="path">Der <see cref="string"/>-Wert, der den Datenbankpfad der Anwendungsversion 11, 12 oder 14 beschreibt.</param>
        /// <returns><c>true</c> wenn das Verschlüsselungspasswort der Anwendungsversion 11, 12 oder 14 gesetzt ist, andernfalls <c>false</c>.</returns>
        public static bool IsSet(string path) {
            // Opening without a password is the probe. Only an OleDb error with SQLState "3031"
            // returns true; any other exception propagates to the caller rather than giving false.
            using (AccessProvider provider = new AccessProvider(path)) {
                try {
                    provider.OpenConnection(false);
                    }
                catch (OleDbException exception) when (exception.Errors.OfType<OleDbError>().Any(e => e.SQLState == "3031"))
                    {
                    return true;
                    }
                finally {
                    // This also runs on the early return from the catch, so the connection is
                    // closed before true reaches the caller.
                    provider.CloseConnection();
                    }
                }

            // Reached only when the database opened without a password.
            return false;
            }

        /// <summary>
        /// Setzt oder ändert das Entschlüsselungspasswort einer Datenbank.
        /// </summary>
        /// <param name="path">Der <see cref="string"/>-Wert, der den Datenbankpfad beschreibt.</param>
        /// <param name="newPassword">Der <see cref="string"/>-Wert, der das Passwort beschreibt. Wenn dieser Wert keiner ist, wird das Passwort entfernt.</param>
        /// <param name="currentPassword">Der <see cref="string"/>-Wert, der das aktuelle Passwort beschreibt.</param>
        /// <returns>Im jedem Zustand <c>true</c>, außer, wenn das Passwort nicht gesetzt oder geändert werden kann.</returns>
        public static bool Set(string path, string newPassword, string currentPassword = null) {
            // Kommando anlegen
            string command = "ALTER DATABASE PASSWORD [" + newPassword + "] " + (string.IsNullOrWhiteSpace(currentPassword) ? "NULL" : "[" + currentPassword + "]");

            // The password-bearing provider is used whenever currentPassword is not null. The
            // command above tests for null or whitespace when choosing NULL as the old password.
            using (AccessProvider provider = currentPassword == null ? new AccessProvider(path) : new AccessProvider(path, currentPassword)) {
                try {
                    provider.OpenConnection(false);
                    provider.ExecuteCommand(command);
                    }
                catch (OleDbException exception) when (exception.Errors.OfType<OleDbError>().Any(e => e.SQLState == "3031"))
                    {
                    // Only the "3031" error becomes false. Any other exception escapes, and
                    // HasChanged then stays as it was.
                    Event.LogException(exception, true);
                    return false;
                    }
                finally {
                    provider.CloseConnection();
                    }
                }

            // Änderung markieren
            HasChanged = true;
            // HasChanged was set just above, and only after the command ran without error. Nothing
            // in this class resets it to false, so it reports any successful Set or Unset so far.
            return true;
            }

        /// <summary>
        /// Entfernt das Entschlüsselungspasswort einer Datenbank.
        /// </summary>
        /// <param name="path">Der <see cref="string"/>-Wert, der den Datenbankpfad beschreibt.</param>
        /// <param name="currentPassword">Der <see cref="string"/>-Wert, der das aktuelle Passwort beschreibt.</param>
        /// <returns>Im jedem Zustand <c>true</c>, außer, wenn das Passwort nicht entfernt werden kann.</returns>
        public static bool Unset(string path, string currentPassword) {
            // Kommando anlegen
            string command = "ALTER DATABASE PASSWORD NULL [" + currentPassword + "]";

            // The current password is needed twice, once to open the database and once inside the
            // command.
            using (AccessProvider provider = new AccessProvider(path, currentPassword)) {
                try {
                    provider.OpenConnection(false);
                    provider.ExecuteCommand(command);
                    }
                catch (OleDbException exception) when (exception.Errors.OfType<OleDbError>().Any(e => e.SQLState == "3031"))
                    {
                    Event.LogException(exception, true);
                    return false;
                    }
                finally {
                    provider.CloseConnection();
                    }
                }

            // Änderung markieren
            HasChanged = true;
            return true;
            }
        }
    }
