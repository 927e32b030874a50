/*
 * Page with no members of its own; all behavior comes from PageViewModel.
 */
using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class ExitViewModel : PageViewModel
    {
        public ExitViewModel(MainWindowViewModel mainWindowViewModel) : base(mainWindowViewModel) { }
    }
}
