/*
 * Shows an agreement PDF embedded in the assembly inside a dialog window. Accept and Cancel set
 * DialogResult to true or false, which closes the dialog and reports the choice to the caller;
 * Save copies the embedded PDF to a file the user picks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;

using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg {
    /// <summary>
    /// Interaktionslogik für PrivacyPolicy.xaml
    /// </summary>
    public partial class PrivacyPolicy : Window {
        public PrivacyPolicy() {
            InitializeComponent();

            // The name must match the embedded resource's qualified name exactly; otherwise
            // GetManifestResourceStream returns null and the viewer shows nothing.
            Stream documentSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Jalbebex.Ttg.Resources.Agreement.pdf");
            PdfViewer.DocumentSource = documentSource;
            PdfViewer.ThumbnailsViewerSettings = new DevExpress.Xpf.PdfViewer.PdfThumbnailsViewerSettings() { HideThumbnailsViewer = true };
            }

        private void AcceptButtonClick(object sender, RoutedEventArgs args)
            {
            // Setting DialogResult on a window opened with ShowDialog closes it and hands the
            // value back to the caller.
            DialogResult = true;
            }

        private void CancelButtonClick(object sender, RoutedEventArgs args)
            {
            DialogResult = false;
            }

        private void SaveButtonClick(object sender, RoutedEventArgs args)
            {
            // The default file name has no extension; AddExtension appends .pdf from the only
            // filter.
            SaveFileDialog dialog = new SaveFileDialog
                {
                Filter           = "PDF-Datei (*.pdf)|*.pdf",
                FilterIndex      = 1,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName         = "Vereinbarung zur Auftragsverarbeitung (TTG)",
                AddExtension     = true,
                };

            if (dialog.ShowDialog() == true)
                {
                try
                    {
                    using (Stream destination = File.Create(dialog.FileName))
                        {
                        // A new resource stream is opened for the copy, separate from the one the
                        // viewer reads; File.Create overwrites an existing file.
                        Assembly.GetExecutingAssembly().GetManifestResourceStream("Jalbebex.Ttg.Resources.Agreement.pdf").CopyTo(destination);
                        }
                    }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                    // Only I/O and access errors are reported to the user; any other exception
                    // propagates.
                    Dialog.ShowError("Die PDF-Datei konnte nicht erstellt werden", null, e);
                    }
                }
            }
        }
    }
