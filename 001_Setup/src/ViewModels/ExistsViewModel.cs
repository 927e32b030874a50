/*
 * Page with no members of its own, shown when an installed version is not older.
 */
using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class ExistsViewModel : PageViewModel
    {
        public ExistsViewModel(MainWindowViewModel mainWindowViewModel) : base(mainWindowViewModel) { }
    }
}
