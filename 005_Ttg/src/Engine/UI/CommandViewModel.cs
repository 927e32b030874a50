using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Ein Befehl mit Beschriftung, z. B. ein Eintrag der Navigation.
    /// </summary>
    public sealed class CommandViewModel : ViewModelBase
    {
        public CommandViewModel(string title, ICommand command)
        {
            Title = title;
            Command = command;
        }

        public ICommand Command { get; private set; }
    }
}
