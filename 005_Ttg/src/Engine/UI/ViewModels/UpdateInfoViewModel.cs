/*
 * Offers a command that opens the update information page in the default browser, and shows an
 * error dialog when no program could be started for it.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class UpdateInfoViewModel : ViewModelBase
    {
        private ICommand openWebsiteLinkCommand;

        public ICommand OpenWebsiteLinkCommand
        {
            get { return openWebsiteLinkCommand ?? (openWebsiteLinkCommand = new RelayCommand(OpenWebsite)); }
        }

        private void OpenWebsite(object parameter)
        {
            try
            {
                // UseShellExecute hands the address to the operating system, so the program
                // registered for web pages opens it.
                Process.Start(new ProcessStartInfo("http://updateinfo.vendor.example") { UseShellExecute = true });
            }
            catch (Win32Exception e)
            {
                Dialog.ShowError("Der Browser konnte nicht gestartet werden", "Vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.", e);
            }
        }
    }
}
