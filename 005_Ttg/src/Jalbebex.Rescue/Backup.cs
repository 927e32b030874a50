/*
 * Packs the data folder, plus every table of the MySQL database when a provider is given, into one
 * ZIP archive and restores it, optionally wrapped in AES. Create sends the archive through
 * WriteArchive, which stores the files under relative paths and the tables as one XML entry built
 * by ReadDatabase. With a password, the ZIP bytes go through a CryptoStream after a header, the
 * salt and the IV. Restore reads that layout back, replaces the database rows through
 * WriteDatabase first, and only then empties and refills the folder. The UI wrappers ask for paths
 * and passwords, switch the wait cursor and, before a restore, store the current state as an
 * emergency backup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.DataAccessLayer;
using Jalbebex.Ttg.Engine.Framework;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Rescue
{
    /// <summary>
    /// Sichert den Datenordner und die Tabellen der MySQL-Datenbank in eine Datei und liest sie wieder ein:
    /// Datensicherungen, die der Benutzer ablegt (auf Wunsch verschlüsselt), und Notfallsicherungen vor jedem Vorgang,
    /// der viele Daten ändert. Eine Access-Datenbank liegt im Datenordner und wird mit ihm gesichert.
    /// </summary>
    public static class Backup
    {
        /// <summary>
        /// Used by the dialog filter, the emergency backup names and the search pattern in
        /// GetAvailableEmergencyBackups, so emergency backups are found only while they keep this
        /// extension.
        /// </summary>
        public const string Extension = ".ttgbak";

        private const string Filter = "TLH to Go Datensicherung (*.ttgbak)|*.ttgbak";
        /// <summary>
        /// Restore looks this entry up by name and extracts every other entry into the data folder,
        /// so the tables never land there as a file.
        /// </summary>
        private const string DatabaseEntryName = "Datenbank.xml";
        /// <summary>
        /// The timestamp runs from the year down to milliseconds in fixed widths, so plain string
        /// order is time order: on the same day, "10-15-00-000" sorts after "09-59-59-999".
        /// GetAvailableEmergencyBackups relies on this.
        /// </summary>
        private const string EmergencyBackupName = "Notfallsicherung {0:yyyy-MM-dd HH-mm-ss-fff}" + Extension;

        /// <summary>
        /// Verschlüsselte Sicherungen beginnen mit dieser Kennung, danach folgen Salt und IV.
        /// </summary>
        private static readonly byte[] EncryptedHeader = Encoding.ASCII.GetBytes("TTGBAK1");

        /// <summary>
        /// Legt eine Notfallsicherung des Datenordners und der Datenbank an.
        /// </summary>
        /// <param name="showWaitCursor">Zeigt während der Sicherung den Wartecursor, wenn der Aufrufer keinen eigenen Hinweis zeigt.</param>
        public static void CreateEmergencyBackup(bool showWaitCursor = true)
        {
            // The finally block resets the cursor even when the backup throws; the exception
            // itself is not caught here and reaches the caller.
            if (showWaitCursor)
                Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The "as" cast gives null when the current provider is not a MySqlProvider, and
                // Create then backs up the folder only.
                CreateEmergencyBackup(Folder.DynamicData, Folder.DynamicBackups, DataAccessManager.Provider as MySqlProvider);
            }
            finally
            {
                if (showWaitCursor)
                    Mouse.OverrideCursor = null;
            }
        }

        public static FileInfo CreateEmergencyBackup(string dataFolder, string backupFolder, DatabaseProvider database)
        {
            string path = Path.Combine(backupFolder, string.Format(EmergencyBackupName, DateTime.Now));
            // A null password makes this an unencrypted backup.
            Create(dataFolder, path, null, database);
            return new FileInfo(path);
        }

        /// <summary>
        /// Die Notfallsicherungen, die neueste zuerst; das Flag ist der Zeitpunkt der Sicherung.
        /// </summary>
        public static IEnumerable<FlagableObject<FileInfo>> GetAvailableEmergencyBackups()
        {
            return GetAvailableEmergencyBackups(Folder.DynamicBackups);
        }

        public static IEnumerable<FlagableObject<FileInfo>> GetAvailableEmergencyBackups(string backupFolder)
        {
            // The pattern keeps other .ttgbak files out of the list. Sorting on the name orders by
            // the stamped creation time, while the flag carries the file's last write time. ToList
            // reads the folder once, at call time.
            return new DirectoryInfo(backupFolder).GetFiles("Notfallsicherung *" + Extension)
                .OrderByDescending(f => f.Name)
                .Select(f => new FlagableObject<FileInfo>(f, f.LastWriteTime))
                .ToList();
        }

        /// <summary>
        /// Fragt nach dem Speicherort (und für eine verschlüsselte Sicherung nach dem Kennwort) und legt dort eine Datensicherung an.
        /// </summary>
        public static void CreateManualBackup(bool encrypted = false)
        {
            var dialog = new SaveFileDialog
            {
                Filter = Filter,
                DefaultExt = Extension,
                FileName = $"TLH to Go {DateTime.Today:yyyy-MM-dd}{(encrypted ? " verschlüsselt" : string.Empty)}{Extension}",
                Title = "Speicherort für die Datensicherung wählen"
            };
            // ShowDialog returns a nullable bool, so both cancel (false) and null stop here,
            // before any password prompt.
            if (dialog.ShowDialog() != true)
                return;

            string password = null, repeatedPassword = null;
            // Because of short-circuiting, no prompt appears for an unencrypted backup. Cancelling
            // either prompt, or leaving the first one empty, aborts without a message.
            if (encrypted && (Dialog.PasswordBox("Verschlüsselte Datensicherung", "Kennwort für die Sicherung:", ref password) != DialogResult.Positive || string.IsNullOrEmpty(password)
                || Dialog.PasswordBox("Verschlüsselte Datensicherung", "Kennwort wiederholen:", ref repeatedPassword) != DialogResult.Positive))
                return;
            // Without encryption both values stay null and compare equal, so this check stops only
            // two differing entries.
            if (password != repeatedPassword)
            {
                MessageBox.Show("Die Kennwörter stimmen nicht überein. Die Datensicherung wurde nicht angelegt.", "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Create(Folder.DynamicData, dialog.FileName, password, DataAccessManager.Provider as MySqlProvider);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Resetting the cursor before the message box keeps the wait cursor off the
                // dialog. Exceptions of other types skip this handler and propagate after the
                // finally block.
                Mouse.OverrideCursor = null;
                MessageBox.Show("Die Datensicherung konnte nicht angelegt werden.\n\nMeldung:\n" + ex.Message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Reached only when Create completed without throwing.
            MessageBox.Show("Die Datensicherung wurde angelegt.", "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Fragt nach einer Datensicherung und liest sie ein.
        /// </summary>
        /// <returns><b>true</b>, wenn die Daten ersetzt wurden; das Programm muss dann neu starten.</returns>
        public static bool RestoreManualBackup()
        {
            var dialog = new OpenFileDialog
            {
                Filter = Filter,
                Title = "Datensicherung zum Einlesen wählen"
            };
            // Short-circuiting means RestoreBackup runs only when a file was chosen.
            return dialog.ShowDialog() == true && RestoreBackup(dialog.FileName);
        }

        /// <summary>
        /// Liest nach Rückfrage eine Sicherung ein. Die aktuellen Daten werden vorher als Notfallsicherung abgelegt.
        /// </summary>
        public static bool RestoreBackup(string path)
        {
            // Any answer but Yes returns false before the file is even opened.
            if (MessageBox.Show("Beim Einlesen der Sicherung werden alle aktuellen Daten ersetzt. Sie werden vorher als Notfallsicherung abgelegt.\n\nMöchten Sie die Sicherung jetzt einlesen?",
                    "TLH to Go", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return false;

            string password = null;
            // The file is opened only to check the header and is closed again before Restore
            // reopens it. An unencrypted file leaves the password null, and cancelling the prompt
            // returns false with nothing changed.
            using (FileStream file = File.OpenRead(path))
                if (IsEncrypted(file) && Dialog.PasswordBox("Verschlüsselte Datensicherung", "Kennwort der Sicherung:", ref password) != DialogResult.Positive)
                    return false;

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                var database = DataAccessManager.Provider as MySqlProvider;
                // The current state is saved, unencrypted, before Restore touches anything, so a
                // failing emergency backup aborts the restore with no data replaced.
                CreateEmergencyBackup(Folder.DynamicData, Folder.DynamicBackups, database);
                Restore(path, Folder.DynamicData, database, password);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is CryptographicException || ex is DataException || ex is System.Data.Common.DbException)
            {
                // The caught types cover unreadable or locked files, a broken archive, a wrong
                // password and database errors, and each of them ends in false.
                Mouse.OverrideCursor = null;
                MessageBox.Show("Die Sicherung konnte nicht eingelesen werden.\n\nMeldung:\n" + ex.Message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            MessageBox.Show("Die Sicherung wurde eingelesen.", "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Information);
            // True tells the caller that the folder and database now hold the backup's contents.
            return true;
        }

        /// <summary>
        /// Packt den Datenordner und die Tabellen der Datenbank in eine ZIP-Datei, die auf Wunsch mit AES verschlüsselt wird.
        /// </summary>
        /// <param name="password">Das Kennwort, aus dem der Schlüssel gebildet wird, oder <b>null</b> für eine unverschlüsselte Sicherung.</param>
        /// <param name="database">Die Datenbank, deren Tabellen gesichert werden, oder <b>null</b>.</param>
        public static void Create(string dataFolder, string path, string password, DatabaseProvider database)
        {
            // File.Create truncates a file that already exists at the path.
            using (FileStream file = File.Create(path))
            {
                if (password == null)
                {
                    WriteArchive(file, dataFolder, database);
                    return;
                }

                // A fresh random 16-byte salt for each backup makes the same password yield a
                // different key every time.
                byte[] salt = RandomNumberGenerator.GetBytes(16);
                // Aes.Create generates a random key and a 16-byte IV. CreateAes replaces only the
                // key, so the IV written below is the one CreateEncryptor uses.
                using (System.Security.Cryptography.Aes aes = CreateAes(salt, password))
                {
                    // The file layout is 7 header bytes, 16 salt bytes and 16 IV bytes, then the
                    // ciphertext; Restore reads them back in exactly this order.
                    file.Write(EncryptedHeader);
                    file.Write(salt);
                    file.Write(aes.IV);
                    // Disposing the CryptoStream writes the final padded block. WriteArchive
                    // leaves the stream open, so the ZIP's central directory is encrypted before
                    // that happens.
                    using (var cryptoStream = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        WriteArchive(cryptoStream, dataFolder, database);
                    }
                }
            }
        }

        /// <summary>
        /// Ersetzt den Inhalt des Datenordners und die Zeilen der Datenbank durch den Inhalt der Sicherung.
        /// </summary>
        /// <param name="password">Das Kennwort einer verschlüsselten Sicherung.</param>
        /// <exception cref="InvalidDataException">Die Datei ist keine Sicherung, oder das Kennwort ist falsch.</exception>
        /// <exception cref="CryptographicException">Das Kennwort ist falsch.</exception>
        public static void Restore(string path, string dataFolder, DatabaseProvider database, string password = null)
        {
            using (FileStream file = File.OpenRead(path))
            {
                Stream stream = file;
                // IsEncrypted consumes up to 7 bytes, so for an encrypted file the salt is read
                // from directly after the header.
                if (IsEncrypted(file))
                {
                    byte[] salt = new byte[16];
                    byte[] iv = new byte[16];
                    // ReadExactly throws EndOfStreamException, which is an IOException, when the
                    // file ends before header, salt and IV are complete.
                    file.ReadExactly(salt);
                    file.ReadExactly(iv);
                    using (System.Security.Cryptography.Aes aes = CreateAes(salt, password))
                    {
                        // The whole plaintext is decrypted into memory before anything changes. A
                        // wrong password or cut-off ciphertext therefore fails here, usually as a
                        // CryptographicException from the padding, or later when ZipArchive parses
                        // the result, while the folder and database are still untouched.
                        stream = new MemoryStream();
                        using (var cryptoStream = new CryptoStream(file, aes.CreateDecryptor(aes.Key, iv), CryptoStreamMode.Read))
                        {
                            cryptoStream.CopyTo(stream);
                        }
                    }
                }

                // For an unencrypted file, this rewinds over the header bytes IsEncrypted read.
                // For a decrypted one, it moves to the start of the memory copy.
                stream.Position = 0;
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry databaseEntry = archive.GetEntry(DatabaseEntryName);
                    // The database is replaced before the folder, so if WriteDatabase throws, the
                    // folder has not been emptied yet. A null provider, or a backup without the
                    // entry, leaves the database as it is.
                    if (database != null && databaseEntry != null)
                    {
                        using (Stream entryStream = databaseEntry.Open())
                            WriteDatabase(database, entryStream);
                    }

                    // Every file and subfolder is removed, so files added since the backup do not
                    // survive; the data folder itself remains.
                    foreach (string directory in Directory.GetDirectories(dataFolder))
                        Directory.Delete(directory, true);
                    foreach (string fileName in Directory.GetFiles(dataFolder))
                        File.Delete(fileName);
                    // ExtractToFile without overwrite works only because the folder was just
                    // emptied. Entry names are the relative paths written by WriteArchive.
                    foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e != databaseEntry))
                    {
                        string target = Path.Combine(dataFolder, entry.FullName);
                        // For "Documentations/1.ttgdoc" this recreates the Documentations
                        // subfolder; for a top-level entry it is the data folder itself.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target);
                    }
                }
            }
        }

        /// <summary>
        /// Reads from the current position and advances the stream. A file shorter than the header,
        /// or a plain ZIP starting with "PK", gives false.
        /// </summary>
        private static bool IsEncrypted(Stream file)
        {
            var header = new byte[EncryptedHeader.Length];
            return file.Read(header, 0, header.Length) == header.Length && header.SequenceEqual(EncryptedHeader);
        }

        private static void WriteArchive(Stream stream, string dataFolder, DatabaseProvider database)
        {
            // With leaveOpen set to true, disposing the archive writes the central directory but
            // leaves the caller's stream open for the caller to close.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (string fileName in Directory.GetFiles(dataFolder, "*", SearchOption.AllDirectories))
                    archive.CreateEntryFromFile(fileName, Path.GetRelativePath(dataFolder, fileName).Replace('\\', '/'));

                if (database != null)
                {
                    using (Stream entryStream = archive.CreateEntry(DatabaseEntryName).Open())
                        ReadDatabase(database).WriteXml(entryStream, XmlWriteMode.WriteSchema);
                }
            }
        }

        private static DataSet ReadDatabase(DatabaseProvider database)
        {
            // Each table is added under its database name, and WriteDatabase later uses that name
            // as the INSERT target.
            var dataSet = new DataSet("Datenbank");
            database.OpenConnection(false);
            foreach (string table in GetTables(database))
            {
                using (IDbCommand command = database.Connection.CreateCommand())
                {
                    command.CommandText = $"SELECT * FROM `{table}`";
                    using (IDataReader reader = command.ExecuteReader())
                        dataSet.Tables.Add(table).Load(reader);
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Ersetzt in einer Transaktion die Zeilen aller Tabellen durch die Zeilen der Sicherung.
        /// </summary>
        private static void WriteDatabase(DatabaseProvider database, Stream xml)
        {
            // Whatever tables and columns the XML schema declares become the insert targets below.
            var dataSet = new DataSet();
            dataSet.ReadXml(xml, XmlReadMode.ReadSchema);
            database.OpenConnection(false);
            // The list comes from the live database, not the backup: every current table is
            // emptied, and a table missing from the backup stays empty after the commit.
            List<string> tables = GetTables(database);
            // Turned off for the session, outside the transaction, so parent and child rows can be
            // deleted and inserted in any order. The finally block turns the checks back on even
            // after a failure.
            Execute(database, null, "SET FOREIGN_KEY_CHECKS = 0");
            try
            {
                // If an exception leaves the transaction uncommitted, disposing it rolls back the
                // deletes, and the old rows stay in place.
                using (IDbTransaction transaction = database.Connection.BeginTransaction())
                {
                    foreach (string table in tables)
                        Execute(database, transaction, $"DELETE FROM `{table}`");
                    foreach (DataTable table in dataSet.Tables)
                    {
                        DataColumn[] columns = table.Columns.Cast<DataColumn>().ToArray();
                        // Backticks in names are doubled so any name can be quoted. Parameters are
                        // named by column ordinal, so columns Id, Name give VALUES (@p0, @p1),
                        // matching row.ItemArray, which Execute numbers from zero.
                        string commandText = $"INSERT INTO `{table.TableName.Replace("`", "``")}` ({string.Join(", ", columns.Select(c => $"`{c.ColumnName.Replace("`", "``")}`"))}) " +
                                             $"VALUES ({string.Join(", ", columns.Select(c => "@p" + c.Ordinal))})";
                        foreach (DataRow row in table.Rows)
                            Execute(database, transaction, commandText, row.ItemArray);
                    }

                    transaction.Commit();
                }
            }
            finally
            {
                Execute(database, null, "SET FOREIGN_KEY_CHECKS = 1");
            }
        }

        private static List<string> GetTables(DatabaseProvider database)
        {
            var tables = new List<string>();
            using (IDbCommand command = database.Connection.CreateCommand())
            {
                // MySQL returns one column holding the table names of the connection's current
                // database.
                command.CommandText = "SHOW TABLES";
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
            }

            return tables;
        }

        private static void Execute(DatabaseProvider database, IDbTransaction transaction, string commandText, params object[] values)
        {
            using (IDbCommand command = database.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = commandText;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    // DBNull values from a row's ItemArray are passed on as they are, so NULL
                    // columns stay NULL.
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }

                command.ExecuteNonQuery();
            }
        }

        private static System.Security.Cryptography.Aes CreateAes(byte[] salt, string password)
        {
            System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
            // PBKDF2 with SHA-256 and 100000 iterations produces 32 bytes, an AES-256 key. The
            // same password and salt always give the same key, which lets Restore rebuild it from
            // the stored salt. The caller disposes the returned object.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
