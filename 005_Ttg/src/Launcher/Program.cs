/*
 * Launcher entry point. It resolves the Bin folder under the installation root, shows an error and
 * exits if the root is invalid. Otherwise it hands LauncherLoop three callbacks: show the launcher
 * window, start a program from Bin and return its exit code, and start a new launcher process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Jalbebex.Launcher.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Launcher.Assets.Texts;

namespace Jalbebex.Launcher
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Explicit shutdown keeps the application alive after one launcher window closes, so
            // the loop can show further dialogs.
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            string binFolder;
            try
            {
                binFolder = Path.Combine(Folder.Root, "Bin");
            }
            catch (InvalidStateException)
            {
                MessageBox.Show(Strings.InvalidRootFolder, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Restarting starts a new instance of this executable; the loop then returns and this
            // instance shuts down.
            LauncherLoop.Run(ShowLauncher, (fileName, commandLine) => RunProgram(binFolder, fileName, commandLine), () => Process.Start(Environment.ProcessPath));
            application.Shutdown();
        }

        private static string ShowLauncher()
        {
            var window = new LauncherWindow();
            // An accepted dialog without a command line gives an empty string, which starts
            // Ttg.exe without arguments; cancelling gives null and ends the loop.
            return window.ShowDialog() == true ? window.CommandLine ?? string.Empty : null;
        }

        private static int RunProgram(string binFolder, string fileName, string commandLine)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(Path.Combine(binFolder, fileName), commandLine) { WorkingDirectory = binFolder }))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show("Das Programm konnte nicht gestartet werden.\r\n\r\nMeldung:\r\n" + ex.Message, "TLH to Go", MessageBoxButton.OK, MessageBoxImage.Hand);
                // A failed start returns StartLauncher, so the loop shows the launcher again
                // instead of ending.
                return (int)LauncherExitCode.StartLauncher;
            }
        }
    }
}
