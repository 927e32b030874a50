/*
 * Runs a topmost wait window on its own STA thread with its own dispatcher, so it keeps painting
 * while the calling thread is busy. The constructor starts that thread and waits up to five
 * seconds for the window. Progress setters and Dispose then queue work onto that thread. Closing
 * the window shuts down its dispatcher, which ends the thread's message loop.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Zeigt ein Wartefenster mit Fortschritt an, solange das Objekt nicht freigegeben ist.
    /// Das Fenster läuft in einem eigenen Thread, damit es auch bei beschäftigter Oberfläche gezeichnet wird.
    /// </summary>
    public sealed class WaitDialog : IDisposable
    {
        private readonly WaitViewModel viewModel;
        /// <summary>
        /// Set once Run has tried to create the window, whether or not that succeeded.
        /// </summary>
        private readonly ManualResetEventSlim shown = new ManualResetEventSlim(false);
        private Dispatcher dispatcher;
        private Window window;
        private bool isDisposed;

        public WaitDialog(string title, string description = null, bool isCancelAllowed = true)
        {
            viewModel = new WaitViewModel(title, description);
            IsCancelAllowed = isCancelAllowed;
            var thread = new Thread(Run) {IsBackground = true, Name = "WaitDialog"};
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Returns after 5000 ms even if no window appeared. Invoke then drops calls while the
            // dispatcher or window is still null.
            shown.Wait(5000);
        }

        public WaitDialog(string title, bool isCancelAllowed)
            : this(title, null, isCancelAllowed)
        {
        }

        public bool IsCancelAllowed { get; private set; }

        public int MaxValue
        {
            get { return viewModel.MaxValue; }
            // Setting a maximum or a value switches the progress display from indeterminate to
            // determinate; getters read the view model directly on the caller's thread.
            set { Invoke(() => { viewModel.MaxValue = value; viewModel.IsIndeterminate = false; }); }
        }

        public int Value
        {
            get { return viewModel.Value; }
            set { Invoke(() => { viewModel.Value = value; viewModel.IsIndeterminate = false; }); }
        }

        /// <summary>
        /// Stellt den normalen Mauszeiger wieder her, während das Wartefenster offen ist.
        /// </summary>
        public void RestoreCursor()
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (isDisposed) return;
            isDisposed = true;
            Invoke(() => window.Close());
        }

        private void Run()
        {
            try
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                window = new Window
                {
                    Content = new WaitView {DataContext = viewModel},
                    Title = viewModel.Title,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                window.Closed += (s, e) => dispatcher.InvokeShutdown();
                window.Show();
            }
            finally
            {
                // The finally block releases the waiting constructor even if creating or showing
                // the window throws.
                shown.Set();
            }
            // The message loop starts only if the window was created, and it runs until the Closed
            // handler calls InvokeShutdown.
            if (window != null) Dispatcher.Run();
        }

        private void Invoke(Action action)
        {
            // Calls made before the window exists or after shutdown has begun are dropped.
            // BeginInvoke queues the action without waiting for it.
            if (dispatcher == null || window == null || dispatcher.HasShutdownStarted) return;
            dispatcher.BeginInvoke(action);
        }
    }
}
