/*
 * Exposes the automatic-update setting and a command that starts an update check on demand. Load
 * fills the property from the app configuration, and Save writes it back under the same key.
 */
using System.Windows.Input;

using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class AutoUpdateViewModel : ViewModelBase, IPersistent
    {
        private ICommand runUpdateCheckCommand;
        private bool isAutoUpdateEnabled;

        public bool IsAutoUpdateEnabled
        {
            get { return isAutoUpdateEnabled; }
            set
            {
                if (isAutoUpdateEnabled != value)
                {
                    isAutoUpdateEnabled = value;
                    RaisePropertyChanged("IsAutoUpdateEnabled");
                }
            }
        }

        public ICommand RunUpdateCheckCommand
        {
            get
            {
                // The command is created on first access and reused after that.
                return runUpdateCheckCommand
                    ?? (runUpdateCheckCommand = new RelayCommand(RunUpdateCheck, CanRunUpdateCheck));
            }
        }

        public bool Load()
        {
            // A null value falls back to true, so updates start enabled. A stored value of any
            // other type makes the unboxing cast throw.
            IsAutoUpdateEnabled = ((bool?)AppConfig.GetValue("AutoUpdate")) ?? true;
            return true;
        }

        public bool Save()
        {
            AppConfig.SetValue("AutoUpdate", IsAutoUpdateEnabled);
            return true;
        }

        private void RunUpdateCheck(object parameter)
        {
            UpdateManager.RunUpdateCheck();
        }
        private bool CanRunUpdateCheck(object parameter)
        {
            return true;
        }
    }
}
