namespace Jalbebex.Launcher.Core
{
    /// <summary>
    /// Each value is a distinct power of two from 1 to 8, so each occupies its own bit of the int.
    /// </summary>
    public enum LauncherExitCode : int
    {
        /// <summary>
        /// Start the Launcher without arguments
        /// </summary>
        StartLauncher = 1,

        /// <summary>
        /// Start the TTG application
        /// </summary>
        StartTtg = 2,

        /// <summary>
        /// Start the Rescue application
        /// </summary>
        StartRescue = 4,      

        /// <summary>
        /// Restart the Launcher
        /// </summary>
        RestartLauncher = 8,
    }
}
