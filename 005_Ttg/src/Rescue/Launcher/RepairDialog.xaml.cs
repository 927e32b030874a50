/*
 * Shows a modal dialog bound to a Repair object. The repair button awaits its run, and both the
 * cancel button and closing the window call Cancel.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Jalbebex.Launcher
{
    public partial class RepairDialog : Window
    {
        private readonly Repair repair;

        public RepairDialog()
        {
            InitializeComponent();
            Assembly launcher = Assembly.GetEntryAssembly();
            // Points the repair at the Bin folder beside the entry assembly, using the
            // RepairServiceUrl app setting and the launcher's assembly version. Messages are shown
            // as error message boxes.
            repair = new Repair(Path.Combine(Path.GetDirectoryName(launcher.Location), "Bin"), ConfigurationManager.AppSettings["RepairServiceUrl"], launcher.GetName().Version,
                message => MessageBox.Show(message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Hand));
            DataContext = repair;
            Closed += (s, a) =>
            {
                // Cancels on close so a running repair does not outlive its window.
                repair.Cancel();
            };
        }

        private async void RepairButtonClick(object sender, RoutedEventArgs args)
        {
            await repair.RunAsync();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs args)
        {
            repair.Cancel();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs args)
        {
            Close();
        }
    }
}
