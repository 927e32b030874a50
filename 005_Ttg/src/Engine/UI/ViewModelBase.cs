/*
 * Base class for view models. It provides change notification, IDataErrorInfo validation routed
 * through one overridable ValidateProperty, lazily created commands cached per instance, a close
 * request event, and settings stored per view model type in AppConfig. The indexer and Error both
 * ask ValidateProperty, so a subclass overrides only that method. Commands are created on the
 * first get of the calling property and then reused, so bindings always see the same instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Basisklasse aller View-Models: Eigenschaftsänderungen, Prüfung der Eingaben,
    /// Befehle und die Einstellungen des View-Models.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Cached commands, keyed by the name of the member that requested them.
        /// </summary>
        private readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();
        private string title;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CloseEventArgs> RequestClose;

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Kennung der Hilfeseite, die zu diesem View-Model gehört.
        /// </summary>
        public string HelpId { get; set; }

        /// <summary>
        /// Die erste Fehlermeldung der Eigenschaften dieses View-Models, sonst <b>null</b>.
        /// </summary>
        public virtual string Error
        {
            get
            {
                // Validates every public, non-indexed instance property not declared by
                // ViewModelBase itself, and returns the first non-null message in reflection
                // order.
                return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                .Where(p => p.DeclaringType != typeof(ViewModelBase) && p.GetIndexParameters().Length == 0)
                                .Select(p => ValidateProperty(p.Name))
                                .FirstOrDefault(e => e != null);
            }
        }

        public string this[string columnName]
        {
            get { return ValidateProperty(columnName); }
        }

        /// <summary>
        /// The default reports no errors. Overrides return a message for an invalid property and
        /// null otherwise.
        /// </summary>
        protected virtual string ValidateProperty(string propertyName)
        {
            return null;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The local copy keeps a handler that unsubscribes between the check and the call from
            // causing a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void RaiseRequestClose(bool? result = null)
        {
            var handler = RequestClose;
            if (handler != null)
            {
                // The result travels to listeners inside CloseEventArgs; null is passed when no
                // result is given.
                handler(this, new CloseEventArgs(result));
            }
        }

        /// <summary>
        /// Gibt den Befehl mit dem Namen des Aufrufers zurück und erstellt ihn beim ersten Aufruf.
        /// </summary>
        protected ICommand CreateOrGetCommand(Action<object> action, Predicate<object> canExecute = null, [CallerMemberName] string name = null)
        {
            return CreateOrGetCommandWithTitle(action, canExecute, null, name);
        }

        protected ICommand CreateOrGetCommandWithTitle(Action<object> action, Predicate<object> canExecute, string title, [CallerMemberName] string name = null)
        {
            ICommand command;
            // Only the first call's action and predicate are used; later calls with the same name
            // return the cached command. Example: a getter named SaveCommand gets the key
            // "SaveCommand".
            if (!commands.TryGetValue(name, out command))
            {
                command = new RelayCommand(action, canExecute, title);
                commands.Add(name, command);
            }
            return command;
        }

        /// <summary>
        /// Liest eine Einstellung dieses View-Models ("Typname.Schlüssel") aus der Konfiguration.
        /// </summary>
        protected object LoadValue(string key)
        {
            // In a class GradesViewModel, key "Width" becomes "GradesViewModel.Width". GetType
            // gives the runtime type, so each subclass has its own keys.
            return AppConfig.GetValue(GetType().Name + "." + key);
        }

        protected void SaveValue(string key, object value)
        {
            // Saving null removes the key instead of storing an empty value.
            if (value == null)
            {
                AppConfig.RemoveKey(GetType().Name + "." + key);
            }
            else
            {
                AppConfig.SetValue(GetType().Name + "." + key, value);
            }
        }
    }
}
