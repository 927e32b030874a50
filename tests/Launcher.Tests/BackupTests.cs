using System.IO;
using System.Linq;
using Jalbebex.Rescue;
using Jalbebex.Rescue.ViewModels;
using Xunit;

namespace Launcher.Tests
{
    public class BackupTests
    {
        private static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "ttg-backup-" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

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

            Backup.Create(data, path, encrypted);
            File.WriteAllText(Path.Combine(data, "AppConfig.xml"), "geändert");
            File.WriteAllText(Path.Combine(data, "Neu.txt"), "neu");
            Directory.Delete(Path.Combine(data, "Documentations"), true);
            Backup.Restore(path, data);

            byte[] bytes = File.ReadAllBytes(path);
            Assert.Equal(!encrypted, bytes[0] == 'P' && bytes[1] == 'K');
            Assert.Equal("<Config>Schülerdaten</Config>", File.ReadAllText(Path.Combine(data, "AppConfig.xml")));
            Assert.Equal("Schülerdaten", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
            Assert.False(File.Exists(Path.Combine(data, "Neu.txt")));
        }

        [Fact]
        public void DamagedBackupLeavesTheDataAlone()
        {
            string data = NewFolder();
            string path = Path.Combine(NewFolder(), "Kaputt" + Backup.Extension);
            FillData(data, "Schülerdaten");
            Backup.Create(data, path, true);
            byte[] bytes = File.ReadAllBytes(path);
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());

            Assert.ThrowsAny<System.Exception>(() => Backup.Restore(path, data));
            File.WriteAllText(path, "keine Sicherung");
            Assert.Throws<InvalidDataException>(() => Backup.Restore(path, data));

            Assert.Equal("Schülerdaten", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
        }

        [Fact]
        public void RescueListsTheEmergencyBackupsNewestFirst()
        {
            // A Data folder next to the program folder makes the installation portable: Data and Backups lie there.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Backup).Assembly.Location));
            string data = Path.Combine(root, "Data");
            string backups = Path.Combine(root, "Backups");
            if (Directory.Exists(backups))
                Directory.Delete(backups, true);
            Directory.CreateDirectory(backups);
            Directory.CreateDirectory(data);

            FillData(data, "vor dem Import");
            Backup.CreateEmergencyBackup(data, backups);
            FillData(data, "nach dem Import");
            Backup.CreateEmergencyBackup(data, backups);
            File.WriteAllText(Path.Combine(backups, "Andere Datei" + Backup.Extension), string.Empty);

            var viewModel = new EmergencyBackupViewModel();
            Assert.Equal(2, viewModel.AvailableBackups.Count);
            Assert.False(viewModel.CanClose);
            viewModel.SelectedBackup = viewModel.AvailableBackups[1];
            Assert.True(viewModel.CanClose);

            Backup.Restore(viewModel.SelectedBackup.Object.FullName, data);
            Assert.Equal("vor dem Import", File.ReadAllText(Path.Combine(data, "Documentations", "1.ttgdoc")));
        }
    }
}
