namespace Jalbebex.Deployment.Installer.ViewModels
{
    // Install: installation with registry entry and desktop shortcut; Copy: portable copy with its own data folder.
    public enum InstallerMode
    {
        /// <summary>
        /// Install is the enum's default value (0).
        /// </summary>
        Install,
        Copy
    }
}
