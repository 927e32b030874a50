/*
 * Round-trip tests for Backup. They cover the data folder with and without encryption, database
 * rows bound by a foreign key on a local MariaDB, damaged or foreign files, and the emergency
 * backup list as the rescue view model shows it. Every test except the last works in fresh
 * temporary folders; the last uses Data and Backups beside the program folder.
 */
using System;
using System.IO;
using System.Linq;
using Jalbebex.Rescue;
using Jalbebex.Rescue.ViewModels;
using Jalbebex.Ttg.Engine.DataAccessLayer;
using MySql.Data.MySqlClient;
using Xunit;

namespace Launcher.Tests
{
    public class BackupTests
    {
        private static string NewFolder()
        {
            // A random folder name keeps tests and repeated runs apart; the folders are not
            // deleted afterwards.
            string path = Path.Combine(Path.GetTempPath(), "ttg-backup-" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// One top-level file and one nested file, so a restore must also recreate a subfolder.
        /// </summary>
        private static void FillData(string dataFolder, string text)
        {
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documentations"));
            File.WriteAllText(Path.Combine(dataFolder, "AppConfig.xml"), "<Config>" + text + "</Config>");
            File.WriteAllText(Path.Combine(dataFolder, "Documentations", "1.ttgdoc"), text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackupRestoresTheDataFolder(bool encrypted)
        {
            string data = NewFolder();
            string path = Path.Combine(NewFolder(), "Sicherung" + Backup.Extension);
            FillData(data, "Schülerdaten");

            // A null provider limits the backup to the folder.
            Backup.Create(data, path, encrypted ? "Kennwort" : null, null);
            // After the backup, one file changes, one is added and a folder is deleted; the
            // restore has to undo all three.
            File.WriteAllText(Path.Combine(data, "AppConfig.xml"), "geändert");
            File.WriteAllText(Path.Combine(data, "Neu.txt"), "neu");
            Directory.Delete(Path.Combine(data, "Documentations"), true);
            if (encrypted)
            {
                // Another password does not open the backup, and the data stay as they are.
                Assert.ThrowsAny<Exception>(() => Backup.Restore(path, data, null, "anderes Kennwort"));
                // The file added after the backup is still there because decryption fails before
                // the folder is emptied.
                Assert.True(File.Exists(Path.Combine(data, "Neu.txt")));
            }
            // For the unencrypted case the password is ignored, since IsEncrypted returns false.
            Backup.Restore(path, data, null, "Kennwort");

            byte[] bytes = File.ReadAllBytes(path);
            // A plain backup starts with the ZIP signature "PK"; an encrypted one starts with the
            // header instead.
            Assert.Equal(!encrypted, bytes[0] == 'P' && bytes[1] == 'K');
            Assert.Equal("<Config>Schülerdaten</Config>", File.ReadAllText(Path.Combine(data, "AppConfig.xml")));
            Assert.Equal("Schülerdaten", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
            Assert.False(File.Exists(Path.Combine(data, "Neu.txt")));
        }

        private static object Query(string commandText)
        {
            // Needs a server on the local port 3306; Query sends several statements in one
            // command.
            using (var connection = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=JalbebexLauncherTests;Uid=root"))
            using (var command = new MySqlCommand(commandText, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void BackupRestoresTheDatabaseRows()
        {
            // The MariaDB that .ci/start-mariadb.sh starts; rows of a parent and a child table bound by a foreign key.
            var database = new MySqlProvider("127.0.0.1", 3306, "JalbebexLauncherTests", "root");
            Assert.True(database.CreateDatabase());
            // Rating references Student, so the restore has to insert around a foreign key.
            Query("DROP TABLE IF EXISTS Rating; DROP TABLE IF EXISTS Student;" +
                  "CREATE TABLE Student (Id CHAR(36) PRIMARY KEY, Name VARCHAR(50), Absence DECIMAL(5,2), Birthday DATETIME NULL, IsActive TINYINT(1));" +
                  "CREATE TABLE Rating (Id INT PRIMARY KEY, StudentId CHAR(36) NOT NULL, Grade INT, FOREIGN KEY (StudentId) REFERENCES Student(Id));" +
                  "INSERT INTO Student VALUES ('7c9e6679-7425-40de-944b-e07fc1f90ae7', 'Anna Müller', 2.5, '2015-03-04 00:00:00', 1), ('16fd2706-8baf-433b-82eb-8c7fada847da', 'Ben', 0, NULL, 0);" +
                  "INSERT INTO Rating VALUES (1, '7c9e6679-7425-40de-944b-e07fc1f90ae7', 2);");
            string data = NewFolder();
            string path = Path.Combine(NewFolder(), "Sicherung" + Backup.Extension);
            FillData(data, "Schülerdaten");

            Backup.Create(data, path, "Kennwort", database);
            // Deletes the child and one parent row, changes the rest and adds a row, so the
            // restore must remove, re-add and rewrite rows.
            Query("DELETE FROM Rating; DELETE FROM Student WHERE Name = 'Ben'; UPDATE Student SET Name = 'geändert', Absence = 0;" +
                  "INSERT INTO Student VALUES ('a0eebc99-9c0b-4ef8-bb6d-6bb9bd380a11', 'Neu', 1, NULL, 1);");
            Backup.Restore(path, data, database, "Kennwort");

            // DECIMAL(5,2) prints 2.5 as 2.50 and 0 as 0.00, and the NULL birthday shows as '-'.
            // The added row is gone and the deleted one is back.
            Assert.Equal("Anna Müller|2.50|2015-03-04|1;Ben|0.00|-|0",
                Query("SELECT GROUP_CONCAT(CONCAT_WS('|', Name, Absence, IFNULL(DATE(Birthday), '-'), IsActive) ORDER BY Name SEPARATOR ';') FROM Student"));
            Assert.Equal(2L, Convert.ToInt64(Query("SELECT Grade FROM Rating WHERE StudentId = '7c9e6679-7425-40de-944b-e07fc1f90ae7'")));
            // The XML entry is kept out of the data folder.
            Assert.False(File.Exists(Path.Combine(data, "Datenbank.xml")));

            // A table of the backup that the database no longer has: nothing is replaced.
            Query("DROP TABLE Rating; UPDATE Student SET Name = 'geändert';");
            File.WriteAllText(Path.Combine(data, "Neu.txt"), "neu");
            // MySqlException derives from DbException.
            Assert.ThrowsAny<System.Data.Common.DbException>(() => Backup.Restore(path, data, database, "Kennwort"));
            // Both rows still read 'geändert', so the deletes were rolled back.
            Assert.Equal(2L, Convert.ToInt64(Query("SELECT COUNT(*) FROM Student WHERE Name = 'geändert'")));
            // The folder is unchanged because the database step runs before the folder is emptied.
            Assert.True(File.Exists(Path.Combine(data, "Neu.txt")));
        }

        [Fact]
        public void DamagedBackupLeavesTheDataAlone()
        {
            string data = NewFolder();
            string path = Path.Combine(NewFolder(), "Kaputt" + Backup.Extension);
            FillData(data, "Schülerdaten");
            Backup.Create(data, path, "Kennwort", null);
            byte[] bytes = File.ReadAllBytes(path);
            // Cuts off the second half of the ciphertext.
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());

            // Depending on where the cut lands, the error comes from decryption or from parsing
            // the ZIP.
            Assert.ThrowsAny<System.Exception>(() => Backup.Restore(path, data, null, "Kennwort"));
            // Text without the header is read as a ZIP, which fails as InvalidDataException, so no
            // password is needed.
            File.WriteAllText(path, "keine Sicherung");
            Assert.Throws<InvalidDataException>(() => Backup.Restore(path, data, null));

            Assert.Equal("Schülerdaten", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
        }

        [Fact]
        public void RescueListsTheEmergencyBackupsNewestFirst()
        {
            // A Data folder next to the program folder makes the installation portable: Data and Backups lie there.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Backup).Assembly.Location));
            string data = Path.Combine(root, "Data");
            string backups = Path.Combine(root, "Backups");
            // Removing backups from earlier runs keeps the count at exactly two.
            if (Directory.Exists(backups))
                Directory.Delete(backups, true);
            Directory.CreateDirectory(backups);
            Directory.CreateDirectory(data);

            FillData(data, "vor dem Import");
            Backup.CreateEmergencyBackup(data, backups, null);
            FillData(data, "nach dem Import");
            Backup.CreateEmergencyBackup(data, backups, null);
            // This name does not match the emergency pattern, so it is not counted.
            File.WriteAllText(Path.Combine(backups, "Andere Datei" + Backup.Extension), string.Empty);

            var viewModel = new EmergencyBackupViewModel();
            Assert.Equal(2, viewModel.AvailableBackups.Count);
            // CanClose stays false until a backup is selected.
            Assert.False(viewModel.CanClose);
            // With the newest first, index 1 is the backup taken before the second FillData.
            viewModel.SelectedBackup = viewModel.AvailableBackups[1];
            Assert.True(viewModel.CanClose);

            // Restoring the older backup must bring back the text from before the import.
            Backup.Restore(viewModel.SelectedBackup.Object.FullName, data, null);
            Assert.Equal("vor dem Import", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
        }
    }
}
