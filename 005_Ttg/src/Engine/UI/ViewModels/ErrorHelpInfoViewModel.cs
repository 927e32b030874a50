/*
 * Holds a help e-mail address and help text, raising a change notification when either actually
 * changes. Proceeding is allowed only when the address passes the pattern check, and Proceed
 * itself just returns true.
 */
using System.Text.RegularExpressions;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class ErrorHelpInfoViewModel : ViewModelBase, IProceedControl
    {
        private string helpMail;
        private string helpText;

        public string HelpMail
        {
            get
            {
                return this.helpMail;
            }
            set
            {
                if (this.helpMail != value)
                {
                    this.helpMail = value;
                    this.RaisePropertyChanged("HelpMail");
                }
            }
        }

        public string HelpText
        {
            get
            {
                return this.helpText;
            }
            set
            {
                if (this.helpText != value)
                {
                    this.helpText = value;
                    this.RaisePropertyChanged("HelpText");
                }
            }
        }

        /// <summary>
        /// Evaluated anew from the current HelpMail value on every read.
        /// </summary>
        public bool CanProceed
        {
            get
            {
                return this.IsValidEmail(this.HelpMail);
            }
        }

        public bool Proceed()
        {
            return true;
        }

        public bool IsValidEmail(string email)
        {
            // Null, empty or blank input is rejected before the pattern runs.
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
        }
    }
}
