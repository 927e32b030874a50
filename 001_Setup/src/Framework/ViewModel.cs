/*
 * Base for view models, providing property-change notification and a RequestClose event.
 */
using System;
using System.ComponentModel;

namespace Jalbebex.Deployment.Installer.Framework
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        // Invoked when the the window should be closed.
        public void RaiseRequestClose()
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            var eventHandler = RequestClose;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                eventHandler(this, e);
            }
        }
    }
}
