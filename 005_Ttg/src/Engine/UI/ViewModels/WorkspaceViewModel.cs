/*
 * Base for workspace view models that can be closed and can ask their host to switch to another
 * workspace through the RequestSwitchWorkspace event; subclasses decide CanClose.
 */
using System;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public abstract class WorkspaceViewModel : ViewModelBase, IRequestSwitchWorkspace, IClosable
    {
        public event EventHandler<SwitchWorkspaceEventArgs> RequestSwitchWorkspace;
        
        protected WorkspaceViewModel()
        {
            // The default title is the runtime type's full name until a subclass sets its own.
            Title = GetType().ToString();
        }

        public abstract bool CanClose
        {
            get;
        }

        public virtual bool Close()
        {
            RaiseRequestClose();
            return true;
        }

        protected void SwitchWorkspace(WorkspaceViewModel workspace)
        {
            OnRequestSwitchWorkspace(workspace);
        }

        private void OnRequestSwitchWorkspace(WorkspaceViewModel workspace)
        {
            // Copying the handler first means an unsubscribe between the check and the call can't
            // turn it null.
            EventHandler<SwitchWorkspaceEventArgs> handler = RequestSwitchWorkspace;
            if (handler != null)
            {
                handler(this, new SwitchWorkspaceEventArgs(workspace));
            }
        }
    }
}
