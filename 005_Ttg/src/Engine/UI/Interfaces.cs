using System;
using Jalbebex.Ttg.Engine.UI.ViewModels;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Ein View-Model, das gefragt wird, bevor es geschlossen wird.
    /// </summary>
    public interface IClosable
    {
        bool CanClose { get; }

        bool Close();
    }

    /// <summary>
    /// Ein View-Model, das die Bestätigung seines Fensters prüft und ausführt.
    /// </summary>
    public interface IProceedControl
    {
        bool CanProceed { get; }

        bool Proceed();
    }

    /// <summary>
    /// Ein Arbeitsbereich, der zu einem anderen Arbeitsbereich wechseln kann.
    /// </summary>
    public interface IRequestSwitchWorkspace
    {
        event EventHandler<SwitchWorkspaceEventArgs> RequestSwitchWorkspace;
    }

    public sealed class SwitchWorkspaceEventArgs : EventArgs
    {
        public SwitchWorkspaceEventArgs(WorkspaceViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public WorkspaceViewModel ViewModel { get; private set; }
    }
}
