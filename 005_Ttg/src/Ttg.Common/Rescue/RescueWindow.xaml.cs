namespace Jalbebex.Rescue
{
    using System.Windows;

    using Jalbebex.Rescue.ViewModels;

    /// <summary>
    /// Das Fenster des Programms Rescue: zeigt die Notfallsicherungen und liest die gewählte ein.
    /// </summary>
    public partial class RescueWindow : Window
    {
        private readonly EmergencyBackupViewModel viewModel = new EmergencyBackupViewModel();

        public RescueWindow()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void RestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (viewModel.CanClose && viewModel.Close() && Backup.RestoreBackup(viewModel.SelectedBackup.Object.FullName))
            {
                DialogResult = true;
            }
        }
    }
}
