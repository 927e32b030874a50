/*
 * Builds attached ICommand properties that tie a routed event to a command. Setting the property
 * on a UIElement subscribes one shared handler to the event. Each time the event fires, the
 * handler reads the element's current command and runs it with the event args if CanExecute
 * allows.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Erstellt angehängte Eigenschaften, die beim Auftreten eines Routed Events einen Befehl ausführen.
    /// </summary>
    public static class EventBehaviourFactory
    {
        public static DependencyProperty CreateCommandExecutionEventBehaviour(RoutedEvent routedEvent, string propertyName, Type ownerType)
        {
            DependencyProperty property = null;
            RoutedEventHandler handler = (sender, args) =>
            {
                var command = ((DependencyObject)sender).GetValue(property) as ICommand;
                if (command != null && command.CanExecute(args))
                {
                    command.Execute(args);
                }
            };

            property = DependencyProperty.RegisterAttached(propertyName, typeof(ICommand), ownerType,
                new PropertyMetadata(null, (d, e) =>
                {
                    var element = d as UIElement;
                    if (element == null) return;
                    // Removing before adding keeps at most one subscription when the command is
                    // replaced. Setting null only unsubscribes, and targets that are not
                    // UIElements are ignored.
                    element.RemoveHandler(routedEvent, handler);
                    if (e.NewValue != null) element.AddHandler(routedEvent, handler);
                }));
            return property;
        }
    }
}
