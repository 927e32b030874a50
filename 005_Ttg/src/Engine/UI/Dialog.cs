/*
 * Shows messages, questions, text and password input and list choices in a modal DialogWindow.
 * Each public method builds a view model and its view, wraps them with a DialogWindowViewModel
 * factory and hands the result to the private Show. That method moves itself to the UI thread when
 * needed, centres the window on its owner or on the screen, and returns the DialogResult the view
 * model reported when it asked to close. Methods with ref or out parameters write back only on
 * DialogResult.Positive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Zeigt Meldungen, Rückfragen und Eingaben in einem modalen Dialogfenster an.
    /// </summary>
    public static class Dialog
    {
        public static void ShowInfo(string title, string text = null, string buttonText = "OK", bool isTopMost = false)
        {
            ShowDialog(DialogWindowViewModel.CreateInfo, title, text, buttonText, isTopMost);
        }

        /// <summary>
        /// Same as ShowInfo with the default button text, but the window stays above all others.
        /// </summary>
        public static void ShowInfoTopMost(string title, string text = null)
        {
            ShowDialog(DialogWindowViewModel.CreateInfo, title, text, "OK", true);
        }

        public static void ShowStop(string title, string text = null)
        {
            ShowDialog(DialogWindowViewModel.CreateStop, title, text, "OK", false);
        }

        /// <summary>
        /// Zeigt eine Fehlermeldung an; eine angegebene Ausnahme wird protokolliert und auf Wunsch gemeldet.
        /// </summary>
        public static void ShowError(string title, string text = null, Exception exception = null, bool isTopMost = false, bool sendReport = true)
        {
            if (exception != null)
            {
                // The exception is logged as handled before the dialog blocks, and the report runs
                // in the background without being awaited.
                Event.LogException(exception, true);
                if (sendReport) ErrorReport.SendAsync(exception);
                // The exception message replaces an empty text or follows a given one after a
                // blank line.
                text = string.IsNullOrEmpty(text) ? exception.Message : text + "\n\n" + exception.Message;
            }
            ShowDialog(DialogWindowViewModel.CreateError, title, text, "OK", isTopMost);
        }

        public static bool ShowQuestion(string title, string text = null, string positiveButtonText = "Ja", string negativeButtonText = "Nein", bool isTopMost = false)
        {
            var viewModel = new MessageViewModel(title, text);
            var dialogViewModel = DialogWindowViewModel.CreateQuestion(viewModel, new MessageView {DataContext = viewModel}, positiveButtonText, negativeButtonText);
            // Any result other than Positive, including closing the window, counts as "no".
            return Show(dialogViewModel, isTopMost) == DialogResult.Positive;
        }

        /// <summary>
        /// Fragt eine folgenschwere Aktion ab: sie wird erst nach Eingabe von "OK" bestätigt.
        /// </summary>
        public static DialogResult ShowProtection(string title, string text, string positiveButtonText, string negativeButtonText)
        {
            // A null text becomes empty; the returned result is passed on unchanged so callers can
            // tell both buttons apart.
            var viewModel = new ProtectionViewModel(title, text ?? string.Empty);
            return Show(DialogWindowViewModel.CreateWarning(viewModel, new ProtectionView {DataContext = viewModel}, positiveButtonText, negativeButtonText), false);
        }

        public static DialogResult InputBox(string title, string label, ref string text, string positiveButtonText = "OK", string negativeButtonText = "Abbrechen")
        {
            var viewModel = new InputBoxViewModel(title, label) {InputText = text};
            var result = Show(DialogWindowViewModel.Create(viewModel, new InputBoxView {DataContext = viewModel}, positiveButtonText, negativeButtonText), false);
            // The caller's text stays unchanged on cancel.
            if (result == DialogResult.Positive) text = viewModel.InputText;
            return result;
        }

        public static DialogResult PasswordBox(string title, string label, ref string password)
        {
            var viewModel = new InputBoxViewModel(title, label);
            var passwordBox = new PasswordBox();
            // PasswordBox.Password cannot be bound, so every change is copied into InputText by
            // hand; the view is built in code because no dedicated view is used.
            passwordBox.PasswordChanged += (s, e) => viewModel.InputText = passwordBox.Password;
            var view = new UserControl {DataContext = viewModel, Content = new StackPanel {Children = {new TextBlock {Text = label}, passwordBox}}};
            var result = Show(DialogWindowViewModel.Create(viewModel, view, "OK", "Abbrechen"), false);
            if (result == DialogResult.Positive) password = viewModel.InputText;
            return result;
        }

        public static DialogResult ListBox<T>(string title, string label, T[] entries, ref T selectedEntry, string positiveButtonText, string negativeButtonText)
            where T : class
        {
            // The ref overload preselects the caller's entry, if any, and returns the new choice
            // only when confirmed.
            return ShowListBox(title, label, entries, ref selectedEntry, positiveButtonText, negativeButtonText, null);
        }

        public static DialogResult ListBox<T>(string title, string label, T[] entries, out T selectedEntry, string positiveButtonText, string negativeButtonText, string previewText = null)
            where T : class
        {
            // The out overload starts with no selection, so selectedEntry is null unless the user
            // confirms.
            selectedEntry = null;
            return ShowListBox(title, label, entries, ref selectedEntry, positiveButtonText, negativeButtonText, previewText);
        }

        private static DialogResult ShowListBox<T>(string title, string label, T[] entries, ref T selectedEntry, string positiveButtonText, string negativeButtonText, string previewText)
            where T : class
        {
            var viewModel = new ListBoxViewModel<T>(title, label, entries, previewText);
            // Only a non-null entry is preselected, leaving the view model's own default
            // otherwise.
            if (selectedEntry != null) viewModel.SelectedEntry = selectedEntry;
            var dialogViewModel = DialogWindowViewModel.Create(viewModel, new ListBoxView {DataContext = viewModel}, positiveButtonText, negativeButtonText);
            // When the list asks to proceed, the positive button is pressed through its command,
            // but only if it can run now, so its own checks still apply.
            viewModel.RequestProceed += (s, e) =>
            {
                if (dialogViewModel.ButtonClickCommand.CanExecute(DialogResult.Positive)) dialogViewModel.ButtonClickCommand.Execute(DialogResult.Positive);
            };
            var result = Show(dialogViewModel, false);
            if (result == DialogResult.Positive) selectedEntry = viewModel.SelectedEntry;
            return result;
        }

        /// <summary>
        /// Zeigt eine beliebige Benutzeroberfläche mit ihrem View-Model in einem Dialogfenster an.
        /// </summary>
        public static DialogResult Show(ViewModelBase viewModel, UserControl view, string positiveButtonText, string negativeButtonText = null, bool isResizable = false, Window owner = null)
        {
            // The DataContext is set here, so callers need not do it; these dialogs are never
            // topmost.
            view.DataContext = viewModel;
            return Show(DialogWindowViewModel.Create(viewModel, view, positiveButtonText, negativeButtonText), false, isResizable, owner);
        }

        private static void ShowDialog(Func<ViewModelBase, UserControl, string, DialogWindowViewModel> create, string title, string text, string buttonText, bool isTopMost)
        {
            var viewModel = new MessageViewModel(title, text);
            // Only a single button is shown, so the result is ignored.
            Show(create(viewModel, new MessageView {DataContext = viewModel}, buttonText), isTopMost);
        }

        private static DialogResult Show(DialogWindowViewModel dialogViewModel, bool isTopMost, bool isResizable = false, Window owner = null)
        {
            // Called from another thread, the whole call runs synchronously on the UI thread
            // through Invoke and its result is passed back; without an Application it runs
            // directly.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => Show(dialogViewModel, isTopMost, isResizable, owner));
            }

            // Negative stays the result if the window closes without RequestClose, for example
            // through its close box.
            var result = DialogResult.Negative;
            var window = new DialogWindow {DataContext = dialogViewModel, Topmost = isTopMost};
            window.MainContentControl.Content = dialogViewModel.View;
            window.ResizeMode = isResizable ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
            owner = owner ?? Application.Current?.MainWindow;
            // The owner is used only if it is loaded and is not the new window itself; otherwise
            // the dialog is centred on the screen.
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialogViewModel.RequestClose += (s, e) =>
            {
                // The result is copied before Close, because ShowDialog returns only after the
                // window has closed.
                result = dialogViewModel.Result;
                window.Close();
            };
            window.ShowDialog();
            return result;
        }
    }
}
