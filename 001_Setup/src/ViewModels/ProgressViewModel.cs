/*
 * The install progress page; while an instance is current, MainWindowViewModel refuses to close.
 */
using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class ProgressViewModel : PageViewModel
    {
        public ProgressViewModel(MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel)
        {
        }
    }
}
