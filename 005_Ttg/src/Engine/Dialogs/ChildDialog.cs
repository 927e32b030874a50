/*
 * Shows a ChildWindow from any thread and returns a task that completes with the user's choice.
 * Each method runs on a thread-pool thread and synchronously hands window creation to the main
 * window's dispatcher. It then blocks that pool thread on an AutoResetEvent until the window calls
 * back with a result; a null result counts as false. ShowModalAsync differs only in calling
 * ShowModal and reporting false at once when ShowModal returns false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Engine.Dialogs
{
    public static class ChildDialog
    {
        #region Static Methods

        public static Task<bool> ShowAsync(ViewModelBase viewModel, UserControl view,  string proceedButtonText, string abortButtonText = null)
        {
            return Task.Run(() =>
            {
                bool? dialogResult = false;
                var waitHandle = new AutoResetEvent(false);
                MainWindow.Instance.Dispatcher.Invoke(new Action(() =>
                {
                    Action<bool?> callback = result =>
                                             {
                                                 // The result is written before Set, so the read
                                                 // after WaitOne sees the callback's value.
                                                 dialogResult = result;
                                                 waitHandle.Set();
                                             };

                    var childWindow = new ChildWindow(viewModel, view, proceedButtonText, abortButtonText, callback);
                    childWindow.Show();
                }));
                // This blocks the pool thread, not the UI thread; if the window never invokes the
                // callback, the task never completes.
                waitHandle.WaitOne();
                waitHandle.Close();
                return dialogResult.GetValueOrDefault(false);
            });
        }
        
        public static Task<bool> ShowModalAsync(ViewModelBase viewModel, UserControl view, string proceedButtonText, string abortButtonText = null)
        {
            return Task.Run(() =>
            {
                bool? dialogResult = false;
                var waitHandle = new AutoResetEvent(false);
                MainWindow.Instance.Dispatcher.Invoke(new Action(() =>
                {
                    Action<bool?> callback = result =>
                    {
                        dialogResult = result;
                        waitHandle.Set();
                    };

                    var childWindow = new ChildWindow(viewModel, view, proceedButtonText, abortButtonText, callback);
                    // Calling the callback directly releases the WaitOne below with false.
                    if (!childWindow.ShowModal()) callback(false);
                }));
                waitHandle.WaitOne();
                waitHandle.Close();
                return dialogResult.GetValueOrDefault(false);
            });
        }

        #endregion
    }
}
