/*
 * Backs a backup dialog with commands that create a plain or encrypted manual backup or restore
 * one, each delegating to Backup. The constructor sets CanRestore from its argument and works out
 * whether the data folder sits on a removable drive. Both values are exposed read-only for
 * binding. A successful restore is followed by a restart of the program.
 */
using System.IO;
using System.Linq;
using System.Windows.Input;

using Jalbebex.Rescue;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public class BackupViewModel : ViewModelBase
    {
        private bool canRestore;
        private bool isRemovable;

        public BackupViewModel(bool canRestore = true)
        {
            CanRestore = canRestore;

            // GetDirectoryRoot yields a root such as E:\, which matches DriveInfo.Name for the
            // same drive. When no drive matches, as with a network path, IsRemovable stays false.
            var dataRoot = Directory.GetDirectoryRoot(Folder.DynamicData);
            var drives = DriveInfo.GetDrives();
            var drive = drives.FirstOrDefault(d => d.Name == dataRoot);
            IsRemovable = drive != null && drive.DriveType == DriveType.Removable;
        }

        public bool CanRestore
        {
            get { return canRestore; }
            private set
            {
                if (canRestore != value)
                {
                    canRestore = value;
                    RaisePropertyChanged("CanRestore");
                }
            }
        }

        public bool IsRemovable
        {
            get { return isRemovable; }
            private set
            {
                if (isRemovable != value)
                {
                    isRemovable = value;
                    RaisePropertyChanged("IsRemovable");
                }
            }
        }

        public ICommand CreateBackupCommand { get { return CreateOrGetCommand(CreateBackup, null, "CreateBackupCommand"); } }

        public ICommand CreateEncryptedBackupCommand { get { return CreateOrGetCommand(CreateEncryptedBackup, null, "CreateEncryptedBackupCommand"); } }

        public ICommand RestoreBackupCommand { get { return CreateOrGetCommand(RestoreBackup, null, "RestoreBackupCommand"); } }

        private static void CreateBackup(object parameter)
        {
            Backup.CreateManualBackup();
        }

        private static void CreateEncryptedBackup(object parameter)
        {
            Backup.CreateManualBackup(true);
        }

        /// <summary>
        /// Only a true result from the restore sets the main window's Tag and restarts the program.
        /// A false result leaves the program running unchanged.
        /// </summary>
        private static void RestoreBackup(object parameter)
        {
            if (Backup.RestoreManualBackup())
            {
                MainWindow.Instance.Tag = true;
                Program.Restart(2);
            }
        }
    }
}
