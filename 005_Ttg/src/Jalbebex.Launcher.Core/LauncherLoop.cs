using System;

namespace Jalbebex.Launcher.Core
{
    /// <summary>
    /// Startet die Programme der Installation nacheinander, wie es der Exit-Code des zuletzt beendeten Programms verlangt.
    /// </summary>
    public static class LauncherLoop
    {
        /// <summary>
        /// Das Hauptprogramm im Ordner Bin.
        /// </summary>
        public const string Ttg = "Ttg.exe";

        /// <summary>
        /// Das Programm, das eine Sicherung einliest, im Ordner Bin.
        /// </summary>
        public const string Rescue = "Rescue.exe";

        /// <summary>
        /// Zeigt zuerst das Startfenster und startet dann die Programme, bis eines mit einem anderen Code als
        /// einem <see cref="LauncherExitCode"/> endet.
        /// </summary>
        /// <param name="showLauncher">Zeigt das Startfenster; liefert die Befehlszeile für das Programm oder <b>null</b>, wenn das Fenster geschlossen wurde.</param>
        /// <param name="runProgram">Startet ein Programm mit der Befehlszeile, wartet auf sein Ende und liefert seinen Exit-Code.</param>
        /// <param name="restartLauncher">Startet den Launcher neu.</param>
        public static void Run(Func<string> showLauncher, Func<string, string, int> runProgram, Action restartLauncher)
        {
            var exitCode = LauncherExitCode.StartLauncher;

            while (true)
            {
                switch (exitCode)
                {
                    case LauncherExitCode.StartLauncher:
                        string commandLine = showLauncher();
                        if (commandLine == null)
                            return;
                        exitCode = (LauncherExitCode)runProgram(commandLine == "/e" || commandLine == "/m" ? Rescue : Ttg, commandLine);
                        break;
                    case LauncherExitCode.StartTtg:
                        exitCode = (LauncherExitCode)runProgram(Ttg, string.Empty);
                        break;
                    case LauncherExitCode.StartRescue:
                        exitCode = (LauncherExitCode)runProgram(Rescue, "/e");
                        break;
                    case LauncherExitCode.RestartLauncher:
                        restartLauncher();
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
