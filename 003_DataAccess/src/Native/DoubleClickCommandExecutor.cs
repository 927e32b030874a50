/*
 * Runs a bound command when the attached element is double-clicked with the left button. A second
 * command can be run instead when the main one reports it cannot execute.
 */
namespace DevExpress.Xpf.DataAccess.Native
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using DevExpress.Mvvm.UI.Native;
    using Mvvm.POCO;
    using DevExpress.Mvvm.UI.Interactivity;

    public class DoubleClickCommandExecutor : Behavior<UIElement>
    {
        public static readonly DependencyProperty CommandProperty;

        public static readonly DependencyProperty FinishCommandProperty;

        static DoubleClickCommandExecutor()
        {
            DependencyPropertyRegistrator<DoubleClickCommandExecutor>.New()
                .Register(d => d.Command, out CommandProperty, null)
                .Register(d => d.FinishCommand, out FinishCommandProperty, null);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ICommand FinishCommand
        {
            get { return (ICommand)GetValue(FinishCommandProperty); }
            set { SetValue(FinishCommandProperty, value); }
        }

        /// <summary>
        /// Subscribes to the preview (tunneling) event, so the double-click is seen before the
        /// element's children handle the button press.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        }
        /// <summary>
        /// Unsubscribes the same handler so a detached behavior no longer reacts to clicks.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks pass through untouched; only the second click of a pair (ClickCount 2)
            // triggers the commands.
            if (e.ClickCount == 2)
            {
                // A double-click with no Command bound throws NotSupportedException rather than
                // doing nothing.
                if (Command == null)
                {
                    throw new NotSupportedException();
                }
                // When FinishCommand is set and Command.CanExecute(null) is false, FinishCommand
                // runs with a fresh CancelEventArgs and Command is skipped. When FinishCommand is
                // null, Command executes without checking CanExecute.
                if (FinishCommand != null && !Command.CanExecute(null))
                {
                    FinishCommand.Execute(new System.ComponentModel.CancelEventArgs());

                    return;
                }
                Command.Execute(null);
            }
        }
    }
}
