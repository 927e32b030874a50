using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Jalbebex.Ttg.Engine.Framework;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Rescue
{
    /// <summary>
    /// Sichert den Datenordner in eine Datei und liest sie wieder ein: Datensicherungen, die der Benutzer ablegt
    /// (auf Wunsch verschlüsselt), und Notfallsicherungen vor jedem Vorgang, der viele Daten ändert.
    /// </summary>
    public static class Backup
    {
        public const string Extension = ".ttgbak";

        private const string Filter = "TLH to Go Datensicherung (*.ttgbak)|*.ttgbak";
        private const string EmergencyBackupName = "Notfallsicherung {0:yyyy-MM-dd HH-mm-ss-fff}" + Extension;

        /// <summary>
        /// Verschlüsselte Sicherungen beginnen mit dieser Kennung, danach folgen Salt und IV.
        /// </summary>
        private static readonly byte[] EncryptedHeader = Encoding.ASCII.GetBytes("TTGBAK1");

        /// <summary>
        /// Fester Schlüssel, damit eine verschlüsselte Sicherung auf jedem Rechner eingelesen werden kann.
        /// </summary>
        private const string Password = "TLH to Go Datensicherung";

        /// <summary>
        /// Legt eine Notfallsicherung des Datenordners an.
        /// </summary>
        /// <param name="showWaitCursor">Zeigt während der Sicherung den Wartecursor, wenn der Aufrufer keinen eigenen Hinweis zeigt.</param>
        public static void CreateEmergencyBackup(bool showWaitCursor = true)
        {
            if (showWaitCursor)
                Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                CreateEmergencyBackup(Folder.DynamicData, Folder.DynamicBackups);
            }
            finally
            {
                if (showWaitCursor)
                    Mouse.OverrideCursor = null;
            }
        }

        public static FileInfo CreateEmergencyBackup(string dataFolder, string backupFolder)
        {
            string path = Path.Combine(backupFolder, string.Format(EmergencyBackupName, DateTime.Now));
            Create(dataFolder, path, false);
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
            return new DirectoryInfo(backupFolder).GetFiles("Notfallsicherung *" + Extension)
                .OrderByDescending(f => f.Name)
                .Select(f => new FlagableObject<FileInfo>(f, f.LastWriteTime))
                .ToList();
        }

        /// <summary>
        /// Fragt nach dem Speicherort und legt dort eine Datensicherung an.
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
            if (dialog.ShowDialog() != true)
                return;

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Create(Folder.DynamicData, dialog.FileName, encrypted);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show("Die Datensicherung konnte nicht angelegt werden.\n\nMeldung:\n" + ex.Message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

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
            return dialog.ShowDialog() == true && RestoreBackup(dialog.FileName);
        }

        /// <summary>
        /// Liest nach Rückfrage eine Sicherung ein. Die aktuellen Daten werden vorher als Notfallsicherung abgelegt.
        /// </summary>
        public static bool RestoreBackup(string path)
        {
            if (MessageBox.Show("Beim Einlesen der Sicherung werden alle aktuellen Daten ersetzt. Sie werden vorher als Notfallsicherung abgelegt.\n\nMöchten Sie die Sicherung jetzt einlesen?",
                    "TLH to Go", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return false;

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                CreateEmergencyBackup(Folder.DynamicData, Folder.DynamicBackups);
                Restore(path, Folder.DynamicData);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is CryptographicException)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show("Die Sicherung konnte nicht eingelesen werden.\n\nMeldung:\n" + ex.Message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            MessageBox.Show("Die Sicherung wurde eingelesen.", "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }

        /// <summary>
        /// Packt den Datenordner in eine ZIP-Datei, die auf Wunsch mit AES verschlüsselt wird.
        /// </summary>
        public static void Create(string dataFolder, string path, bool encrypted)
        {
            using (FileStream file = File.Create(path))
            {
                if (!encrypted)
                {
                    ZipFile.CreateFromDirectory(dataFolder, file);
                    return;
                }

                byte[] salt = RandomNumberGenerator.GetBytes(16);
                using (System.Security.Cryptography.Aes aes = CreateAes(salt))
                {
                    file.Write(EncryptedHeader);
                    file.Write(salt);
                    file.Write(aes.IV);
                    using (var cryptoStream = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        ZipFile.CreateFromDirectory(dataFolder, cryptoStream);
                    }
                }
            }
        }

        /// <summary>
        /// Ersetzt den Inhalt des Datenordners durch den Inhalt der Sicherung.
        /// </summary>
        /// <exception cref="InvalidDataException">Die Datei ist keine Sicherung.</exception>
        public static void Restore(string path, string dataFolder)
        {
            using (FileStream file = File.OpenRead(path))
            {
                var header = new byte[EncryptedHeader.Length];
                Stream stream = file;
                if (file.Read(header, 0, header.Length) == header.Length && header.SequenceEqual(EncryptedHeader))
                {
                    byte[] salt = new byte[16];
                    byte[] iv = new byte[16];
                    file.ReadExactly(salt);
                    file.ReadExactly(iv);
                    using (System.Security.Cryptography.Aes aes = CreateAes(salt))
                    {
                        stream = new MemoryStream();
                        using (var cryptoStream = new CryptoStream(file, aes.CreateDecryptor(aes.Key, iv), CryptoStreamMode.Read))
                        {
                            cryptoStream.CopyTo(stream);
                        }
                    }
                }

                stream.Position = 0;
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    foreach (string directory in Directory.GetDirectories(dataFolder))
                        Directory.Delete(directory, true);
                    foreach (string fileName in Directory.GetFiles(dataFolder))
                        File.Delete(fileName);
                    archive.ExtractToDirectory(dataFolder);
                }
            }
        }

        private static System.Security.Cryptography.Aes CreateAes(byte[] salt)
        {
            System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Password, salt, 100000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
