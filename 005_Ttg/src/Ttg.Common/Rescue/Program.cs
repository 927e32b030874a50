namespace Jalbebex.Rescue
{
    using System;
    using System.Linq;
    using System.Windows;

    using Jalbebex.Launcher.Core;

    /// <summary>
    /// Liest eine Notfallsicherung (/e) oder eine Datensicherung (/m) ein, während TLH to Go nicht läuft.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            Jalbebex.Ttg.Engine.Core.ErrorReport.Service = new Services.ErrorReportingService();
            bool isRestored = args.Contains("/m") ? Backup.RestoreManualBackup() : new RescueWindow().ShowDialog() == true;
            application.Shutdown();
            return (int)(isRestored ? LauncherExitCode.StartTtg : LauncherExitCode.StartLauncher);
        }
    }
}
