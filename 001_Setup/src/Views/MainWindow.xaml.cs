/*
 * Window whose constructor checks for the installer's companion files, runs an uninstall and exits
 * when started with /u, and otherwise binds a new MainWindowViewModel. WindowClosing lets the
 * window close only on the Exists or Finish page or after the view model has requested it. Any
 * other close attempt is canceled and handed to the view model's Close when CanClose allows.
 */
using System;
using System.Windows;
using System.Reflection;
using System.IO;

using Jalbebex.Deployment.Installer.Framework;
using Jalbebex.Deployment.Installer.ViewModels;

using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;

namespace Jalbebex.Deployment.Installer.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool isClosing;

        public MainWindow()
        {
            string assemblyLocation = MainWindowViewModel.InstallerFilePath;
            // ChangeExtension keeps the folder and base name, so ...\Installer.exe becomes
            // ...\Installer.xml; a missing file ends the process with code -2.
            string xmlFilePath = Path.ChangeExtension(assemblyLocation, ".xml");

            if (!File.Exists(xmlFilePath))
            {
                MessageBox.Show("Die Installationsdatei 'Installer.xml' fehlt.", "Jalbebex Installer", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(-2);
            }

            MainWindowViewModel viewModel;

            string[] arguments = Environment.GetCommandLineArgs();

            // Element 0 is the program path, so the first real argument must be exactly "/u". This
            // check runs before the zip check, so uninstalling needs only the xml file.
            if (arguments.Length > 1 && arguments[1] == "/u")
            {
                viewModel = new MainWindowViewModel();
                viewModel.Uninstall();

                Environment.Exit(0);
            }

            string zipFilePath = Path.ChangeExtension(assemblyLocation, ".zip");

            if (!File.Exists(zipFilePath))
            {
                MessageBox.Show("Die Installationsdatei 'Installer.zip' fehlt.", "Jalbebex Installer", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(-1);
            }

            viewModel = new MainWindowViewModel();
            InitializeComponent();

            isClosing = false;
            
            // The flag is set before Close so WindowClosing lets this close pass instead of
            // canceling it.
            viewModel.RequestClose += (s, a) =>
            {
                isClosing = true;
                Close();
            };

            DataContext = viewModel;
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            var viewModel = (MainWindowViewModel)this.DataContext;

            if (viewModel.CurrentPage is ExistsViewModel)
            {
                args.Cancel = false;
                return;
            }

            if (viewModel.CurrentPage is FinishViewModel)
            {
                args.Cancel = false;
                return;
            }

            if (isClosing)
            {
                args.Cancel = false;
                return;
            }

            if (viewModel.CanClose)
            {
                viewModel.Close();
            }

            // Reached for every other close attempt, so the title-bar close never shuts the window
            // directly.
            args.Cancel = true;
        }
    }
}
