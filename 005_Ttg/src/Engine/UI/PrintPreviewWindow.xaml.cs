/*
 * Shows a DevExpress print preview as a modal dialog for either a report or a printable control
 * link. The document is built first, then the window is laid over the main window's position, size
 * and state.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Die Druckvorschau eines Berichts oder einer Tabelle, in Größe und Lage des Hauptfensters.
    /// </summary>
    public partial class PrintPreviewWindow : Window
    {
        public PrintPreviewWindow()
        {
            InitializeComponent();
        }

        public static void ShowPreview(XtraReport report, string title = null, Action onPreviewClosed = null)
        {
            report.CreateDocument();
            Show(report, title, onPreviewClosed);
        }

        public static void ShowPreview(PrintableControlLink link, string title = null)
        {
            link.CreateDocument(false);
            Show(link, title, null);
        }

        private static void Show(object documentSource, string title, Action onPreviewClosed)
        {
            var window = new PrintPreviewWindow {Title = title ?? Ttg.Text.Resources.Strings.PrintPreview};
            window.PreviewControl.DocumentSource = documentSource;
            // Without a main window instance, the preview has no owner and keeps its default size
            // and position.
            var mainWindow = MainWindow.Instance;
            if (mainWindow != null)
            {
                window.Owner = mainWindow;
                window.Left = mainWindow.Left;
                window.Top = mainWindow.Top;
                window.Width = mainWindow.Width;
                window.Height = mainWindow.Height;
                window.WindowState = mainWindow.WindowState;
            }

            // ShowDialog blocks until the preview closes, so onPreviewClosed runs only afterwards.
            // The link overload never passes a callback.
            window.ShowDialog();
            onPreviewClosed?.Invoke();
        }
    }
}
