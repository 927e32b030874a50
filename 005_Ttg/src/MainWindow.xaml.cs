/*
 * Hosts the main window and a static API that other code uses to drive the status-bar progress,
 * the update-download progress and the update hint. Each static helper goes through Invoke, which
 * finds the window through Instance, set in the constructor. Invoke runs the action directly on
 * the UI thread and otherwise blocks on Dispatcher.Invoke. Before a window exists, the helpers do
 * nothing. Navigation list items run their CommandViewModel's command on click, Enter or Space,
 * and the help command shows the help topic of the active workspace.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg
{
    /// <summary>
    /// Das Hauptfenster: Navigation, Arbeitsbereich, Kindfenster und Fortschritt in der Statusleiste.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The static helpers and ChildWindowContainer all read this property, and the most
            // recently constructed window is the one they use.
            Instance = this;
            // Restores the saved window placement once the native window handle exists, before the
            // window is first shown.
            SourceInitialized += (s, e) => AppConfig.LoadWindowState(this);
        }

        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// Die Fläche über dem Arbeitsbereich, auf der die Kindfenster liegen.
        /// </summary>
        public static Panel ChildWindowContainer => Instance.ChildWindowCanvas;

        public static void BeginProgress(string title, int maximum = 0)
        {
            Invoke(w =>
            {
                w.ProgressTitleTextBlock.Text = title;
                // A maximum of zero or less means the total is unknown, so the bar turns
                // indeterminate and Maximum is clamped to 1; BeginProgress("x") gives an
                // indeterminate bar with Maximum 1.
                w.ProgressBar.IsIndeterminate = maximum <= 0;
                w.ProgressBar.Maximum = Math.Max(maximum, 1);
                w.ProgressBar.Value = 0;
                w.ProgressItem.Visibility = Visibility.Visible;
            });
        }

        public static void EndProgress()
        {
            Invoke(w => w.ProgressItem.Visibility = Visibility.Collapsed);
        }

        public static void SetProgressValue(int value)
        {
            Invoke(w => w.ProgressBar.Value = value);
        }

        public static void SetProgressMaximum(int maximum)
        {
            Invoke(w =>
            {
                w.ProgressBar.IsIndeterminate = maximum <= 0;
                w.ProgressBar.Maximum = Math.Max(maximum, 1);
            });
        }

        public static void SetProgressTitle(string title)
        {
            Invoke(w => w.ProgressTitleTextBlock.Text = title);
        }

        public static string GetProgressTitle()
        {
            string title = null;
            // Invoke is synchronous on both paths, so title is filled before the return; it stays
            // null when no window exists.
            Invoke(w => title = w.ProgressTitleTextBlock.Text);
            return title;
        }

        public static void BeginDownloadUpdate(int updateCount)
        {
            Invoke(w =>
            {
                // One update gets the singular text; for example, 3 yields "3 Updates werden
                // heruntergeladen...".
                w.UpdateProgressTextBlock.Text = updateCount == 1 ? "Update wird heruntergeladen..." : updateCount + " Updates werden heruntergeladen...";
                w.UpdateProgressBar.Value = 0;
                w.UpdateProgressItem.Visibility = Visibility.Visible;
            });
        }

        public static void EndDownloadUpdate()
        {
            Invoke(w => w.UpdateProgressItem.Visibility = Visibility.Collapsed);
        }

        /// <summary>
        /// Zeigt den Fortschritt des Updates mit dem angegebenen Index; ein negativer Prozentwert zeigt den Beginn an.
        /// </summary>
        public static void SetUpdateProgressPercentage(int updateIndex, int updateCount, int percentage)
        {
            Invoke(w =>
            {
                // updateIndex is zero-based, so index 0 of 3 shows "Update 1 von 3".
                w.UpdateProgressTextBlock.Text = string.Format("Update {0} von {1} wird heruntergeladen...", updateIndex + 1, updateCount);
                // A negative percentage marks the start of an update and shows as 0.
                w.UpdateProgressBar.Value = Math.Max(percentage, 0);
            });
        }

        public static void ShowUpdateHint()
        {
            Invoke(w => w.UpdateHintItem.Visibility = Visibility.Visible);
        }

        private static void Invoke(Action<MainWindow> action)
        {
            var window = Instance;
            if (window == null) return;
            // Called from a background thread, Dispatcher.Invoke blocks the caller until the UI
            // thread has run the action.
            if (window.Dispatcher.CheckAccess()) action(window);
            else window.Dispatcher.Invoke(() => action(window));
        }

        private void NavigationItemClick(object sender, MouseButtonEventArgs e)
        {
            ExecuteNavigation(((ListBoxItem)sender).DataContext as CommandViewModel);
        }

        private void NavigationItemKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Space) return;
            ExecuteNavigation(((ListBoxItem)sender).DataContext as CommandViewModel);
            // Marks the key as handled so the ListBox does not also process it.
            e.Handled = true;
        }

        private void ExecuteNavigation(CommandViewModel entry)
        {
            // entry is null when the item's DataContext is not a CommandViewModel, and a command
            // that cannot execute is ignored.
            if (entry != null && entry.Command.CanExecute(null)) entry.Command.Execute(null);
        }

        private void TransferClick(object sender, RoutedEventArgs e)
        {
            Dialogs.ViewModels.TransferViewModel.ShowDialog();
        }

        private void BackupClick(object sender, RoutedEventArgs e)
        {
            Dialog.Show(new Dialogs.ViewModels.BackupViewModel(), new Dialogs.Views.BackupView(), "Schließen");
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Die Hilfe des aktiven Arbeitsbereichs, sonst die des Hauptfensters.
            var workspace = DataContext == null ? null : ((dynamic)DataContext).ActiveWorkspaceViewModel as ViewModelBase;
            // Falls back to the window's own view model; when neither yields a help id, nothing is
            // shown.
            var helpId = workspace?.HelpId ?? (DataContext as ViewModelBase)?.HelpId;
            if (!string.IsNullOrEmpty(helpId)) Engine.Help.Help.Show(helpId);
        }
    }
}
