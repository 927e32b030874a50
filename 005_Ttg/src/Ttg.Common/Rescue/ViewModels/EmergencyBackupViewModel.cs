namespace Jalbebex.Rescue.ViewModels
{
    using System.Collections.ObjectModel;
    using System.IO;

    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.Framework;
    using Jalbebex.Ttg.Engine.UI;

    /// <summary>
    /// Lists the emergency backups to choose from. The view can close only once one is selected.
    /// </summary>
    public sealed class EmergencyBackupViewModel : ViewModelBase, IClosable
    {
        private FlagableObject<FileInfo> selectedBackup;

        /// <summary>
        /// Initializes a new <see cref="EmergencyBackupViewModel"/> instance.
        /// </summary>
        public EmergencyBackupViewModel()
        {
            // Snapshot taken at construction, so backups created later do not appear.
            AvailableBackups = new ObservableCollection<FlagableObject<FileInfo>>(Backup.GetAvailableEmergencyBackups());
        }

        /// <summary>
        /// Gets the list of available backups.
        /// </summary>
        public ObservableCollection<FlagableObject<FileInfo>> AvailableBackups { get; private set; }

        /// <summary>
        /// Gets or sets the selected backup.
        /// </summary>
        public FlagableObject<FileInfo> SelectedBackup
        {
            get { return selectedBackup; }
            set
            {
                if (selectedBackup != value)
                {
                    selectedBackup = value;

                    RaisePropertyChanged("SelectedBackup");
                    // CanClose is derived from SelectedBackup, so it must be raised as well for
                    // bindings to re-evaluate.
                    RaisePropertyChanged("CanClose");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view can be closed now.
        /// </summary>
        public bool CanClose => SelectedBackup != null;

        /// <summary>
        /// Finally closes the view.
        /// </summary>
        public bool Close() => true;
    }
}
