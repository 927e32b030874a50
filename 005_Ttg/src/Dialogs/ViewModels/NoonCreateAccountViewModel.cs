/*
 * Holds the account name typed into a dialog and allows proceeding only once that name contains a
 * non-whitespace character.
 */
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class NoonCreateAccountViewModel : ViewModelBase, IProceedControl
    {
        private string accountName;

        public string AccountName
        {
            get
            {
                return accountName;
            }
            set
            {
                if (accountName != value)
                {
                    accountName = value;
                    RaisePropertyChanged("AccountName");
                }
            }
        }

        public bool CanProceed
        {
            // Null, empty and whitespace-only names all block proceeding; the stored value itself
            // is not trimmed.
            get { return !string.IsNullOrWhiteSpace(AccountName); }
        }

        public bool Proceed()
        {
            return true;
        }
    }
}
