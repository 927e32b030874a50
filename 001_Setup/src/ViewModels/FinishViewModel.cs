/*
 * Final page. IsInstallation passes straight through to the shared MainWindowViewModel with change
 * notification. The run command starts the application's executable from the target folder and
 * then asks the main window to close.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.IO;

using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class FinishViewModel : PageViewModel
    {
        public FinishViewModel(MainWindowViewModel mainWindowViewModel) : base(mainWindowViewModel) { }

        #region Properties

        public bool IsInstallation
        {
            get => MainWindowViewModel.IsInstallation;
            set
            {
                if (MainWindowViewModel.IsInstallation != value)
                {
                    MainWindowViewModel.IsInstallation = value;
                    RaisePropertyChanged(nameof(IsInstallation));
                }
            }
        }
        #endregion

        #region Command

        private ICommand runApplicationCommand;
        public ICommand RunApplicationCommand
        {
            get
            {
                // CanRunApplication always returns true, so the command is always enabled.
                return runApplicationCommand ?? (runApplicationCommand = new RelayCommand(RunApplication, CanRunApplication));
            }
        }
        #endregion

        #region Function

        private void RunApplication(object parameter)
        {
            Process.Start(Path.Combine(MainWindowViewModel.GetTargetFolder(), MainWindowViewModel.ApplicationExecutable));
            // Raising RequestClose makes MainWindow set its closing flag, so this close passes
            // WindowClosing without being canceled.
            MainWindowViewModel.RaiseRequestClose();
        }

        private bool CanRunApplication(object parameter)
        {
            return true;
        }
        #endregion
    }
}
