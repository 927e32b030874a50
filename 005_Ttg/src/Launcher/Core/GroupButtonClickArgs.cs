using System.Windows;

namespace Jalbebex.Launcher.Core {
    /// <summary>
    /// Bestimmt das Format der Event-Argumente für Klicks auf die Schaltflächen der Buttonleiste.
    /// </summary>
    public sealed class GroupButtonClickArgs : RoutedEventArgs {
        /// <summary>
        /// Der Name des Buttons, der angeklickt wurde.
        /// </summary>
        public string GroupButtonName { get; }

        /// <summary>
        /// Initialisiert eine neue Instanz dieser Argumente für Klicks auf Schaltflächen der Buttonleiste.
        /// </summary>
        /// <param name="routedEvent">Das aufrufende Event. Es handelt sich hierbei immer um ein Buttonleisten-Event.</param>
        /// <param name="groupButtonName">Der Name der Schaltfläche, auf die geklickt wurde.</param>
        public GroupButtonClickArgs(RoutedEvent routedEvent, string groupButtonName) : base(routedEvent) {
            // Bereitstellung der Argumente
            GroupButtonName = groupButtonName;
            }
        }
    }
