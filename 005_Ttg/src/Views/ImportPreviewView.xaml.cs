/*
 * Shows a FlowDocument parsed from the view model's CurrentXaml in DocumentViewer and rebuilds it
 * whenever that property changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Zeigt je Schüler die Noten und Beurteilungen, die eine Datenübernahme einträgt.
    /// </summary>
    public partial class ImportPreviewView : Window
    {
        public ImportPreviewView()
        {
            InitializeComponent();
            // Moves the PropertyChanged subscription from the old data context to the new one, so
            // a replaced view model no longer refreshes this window, then shows the new document.
            DataContextChanged += (s, a) =>
            {
                if (a.OldValue is INotifyPropertyChanged oldViewModel)
                    oldViewModel.PropertyChanged -= ViewModelPropertyChanged;
                if (a.NewValue is INotifyPropertyChanged newViewModel)
                    newViewModel.PropertyChanged += ViewModelPropertyChanged;
                ShowDocument();
            };
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The document is built and assigned on the window's thread, since the notification
            // may arrive on another thread.
            if (e.PropertyName == "CurrentXaml")
                Dispatcher.Invoke(ShowDocument);
        }

        private void ShowDocument()
        {
            var xaml = (DataContext as ImportPreviewViewModel)?.CurrentXaml;
            // Null or empty XAML gives an empty document; any other text must have a FlowDocument
            // root or the cast throws.
            DocumentViewer.Document = string.IsNullOrEmpty(xaml) ? new FlowDocument() : (FlowDocument)XamlReader.Parse(xaml);
        }
    }
}
