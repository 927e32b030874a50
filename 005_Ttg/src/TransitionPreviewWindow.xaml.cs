/*
 * Opens a DevExpress report in a modal preview that copies the main window's bounds and window
 * state, then invokes an optional callback after it closes. The static ShowDialog binds the
 * report, generates its document and blocks until the preview is dismissed.
 */
using System;
using System.Windows;

using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg {
    /// <summary>
    /// Das Vorschaufenster zur Anzeige von Dokumentvorschauen.
    /// </summary>
    public partial class TransitionPreviewWindow : Window {
        /// <summary>
        /// Initialisiert eine neue Instanz dieses Fensters.
        /// </summary>
        public TransitionPreviewWindow() {
            InitializeComponent();
            }

        public static void ShowDialog(DevExpress.XtraReports.UI.XtraReport report, Action onPreviewClosed = null) {
            TransitionPreviewWindow window = new TransitionPreviewWindow();
            window.PreviewControl.DocumentSource = report;
            // The document is generated after binding, so its pages exist before the window is
            // shown.
            report.CreateDocument();
            window.PreviewControl.HighlightEditingFields = true;
            window.Left        = MainWindow.Instance.Left;
            window.Top         = MainWindow.Instance.Top;
            window.Width       = MainWindow.Instance.Width;
            window.Height      = MainWindow.Instance.Height;
            // The state is applied after the bounds, so the preview is maximized when the main
            // window is.
            window.WindowState = MainWindow.Instance.WindowState;

            // This call blocks; the callback runs only once the preview window has closed.
            window.ShowDialog();

            // Nach dem Schließen
            onPreviewClosed?.Invoke();
            }
        }
    }
