/*
 * Backs a confirmation dialog that shows a title and a text. It becomes closable only once the
 * user has typed the confirmation word OK, in any letter case.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class ProtectionViewModel : ViewModelBase, IClosable
    {
        private string confirmationText;
        private bool canClose;

        public ProtectionViewModel([NotNull] string title, [NotNull] string text)
        {
            Release.Validate<System.ArgumentNullException>(title != null);
            Release.Validate<System.ArgumentNullException>(text != null);
            Title = title;
            Text = text;
        }

        public string Text { get; private set; }

        public string ConfirmationText
        {
            get { return confirmationText; }
            set
            {
                if (confirmationText != value)
                {
                    // The text is stored upper-cased with the current culture, so "ok" or "Ok"
                    // also make CanClose true. Any other text, or null, makes it false again.
                    confirmationText = value != null ? value.ToUpper() : value;
                    CanClose = ConfirmationText != null && ConfirmationText == "OK";
                    RaisePropertyChanged("ConfirmationText");
                }
            }
        }

        public bool CanClose
        {
            get { return canClose; }
            private set
            {
                if (canClose != value)
                {
                    canClose = value;
                    RaisePropertyChanged("CanClose");
                }
            }
        }

        /// <summary>
        /// Always agrees to close; whether closing is allowed at all is exposed through CanClose.
        /// </summary>
        public bool Close()
        {
            return true;
        }
    }
}
