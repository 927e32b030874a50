/*
 * Code-behind for a window that reports an exception. It shows the exception's message and full
 * text, sends an error report in the background and lets the user exit the process. The report
 * starts in SourceInitialized, once the native window handle exists, and the same handler removes
 * the system menu from the window style. Closing then hides the window and waits up to five
 * seconds for that report behind a WaitDialog, so it needs SourceInitialized to have set
 * errorReportTask first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Point = System.Drawing.Point;

namespace Jalbebex.Ttg.Engine.Dialogs
{
    public sealed partial class ErrorWindow
    {
        #region Constants

        /// <summary>
        /// GWL_STYLE index and WS_SYSMENU bit; clearing this bit removes the title-bar system menu
        /// and close button.
        /// </summary>
        private const int GwlStyle = -16;
        private const uint WsSysMenu = 0x00080000;

        #endregion

        #region Static Methods

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr windowHandle, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr windowHandle, int index, uint value);

        #endregion

        #region Instance Fields

        private readonly Exception exception;
        private readonly bool failFast;
        private System.Threading.Tasks.Task errorReportTask;

        #endregion

        #region Constructors and Destructors

        public ErrorWindow(Exception exception, bool failFast = false)
        {
            // WindowLoaded and the report both use exception; the ArgumentNullException thrown
            // here carries no parameter name.
            Release.Validate<ArgumentNullException>(exception != null);

            InitializeComponent();

            this.exception = exception;
            this.failFast = failFast;

            SourceInitialized += delegate
            {
                errorReportTask = ErrorReport.SendAsync(this.exception, silent: false);

                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                // Reads the current style and clears only WS_SYSMENU, leaving every other style
                // bit as it is.
                SetWindowLong(windowHandle, GwlStyle,
                      GetWindowLong(windowHandle, GwlStyle) & ~WsSysMenu);
            };
            Closing += delegate
            {
                Hide();

                using (new WaitDialog("Der Fehlerbericht wird gesendet..."))
                {
                    // Waits at most 5000 ms; if the report is still pending after that, closing
                    // goes ahead.
                    errorReportTask.Wait(5000);
                }
            };
        }

        #endregion

        #region Event Handling

        private void WindowLoaded(object sender, RoutedEventArgs args)
        {
            Title = EntryAssembly.Product;
            MessageTextBox.Text = exception.Message;
            DetailsText.Text = exception.ToString();
        }

        private void DetailsButtonClick(object sender, RoutedEventArgs args)
        {
            if (DetailsScrollViewer.Visibility == Visibility.Visible)
            {
                DetailsButton.Content = "Details einblenden";
                DetailsScrollViewer.Visibility = Visibility.Collapsed;
            }
            else
            {
                DetailsButton.Content = "Details ausblenden";
                DetailsScrollViewer.Visibility = Visibility.Visible;
            }
        }

        private void HelpLinkClick(object sender, RoutedEventArgs args)
        {
            // The link is disabled on the first click and stays disabled, even if the browser
            // fails to start.
            HelpLink.IsEnabled = false;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/kontakt") { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Process.Start raises Win32Exception when no program can open the address; any
                // other exception is not caught here.
                Dialog.ShowError("Der Browser konnte nicht gestartet werden", "Bitte vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.");
            }
        }

        private void ExitButtonClick(object sender, RoutedEventArgs args)
        {
            // Ends the process immediately with exit code 1.
            Environment.Exit(1);
        }

        private void WindowSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // Center the window on the screen.
            Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;
            // Top is computed like Left: on a 1080-pixel-high screen, a 400-pixel-high window gets
            // Top = 340. Because this runs on every size change, the window re-centers whenever
            // its size changes.
            Top = (SystemParameters.PrimaryScreenHeight - ActualHeight) / 2;
        }

        #endregion
    }
}
