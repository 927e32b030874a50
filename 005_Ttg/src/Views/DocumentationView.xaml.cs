/*
 * Code-behind for the documentation view that keeps the text module column in step with the view
 * model's TextModulePanel and inserts requested text modules into the editor. Loaded subscribes to
 * the panel's minimize, maximize and insert events and restores the column width, and Unloaded
 * removes the same handlers. Panel resizes flow back into the view model's Width, which the load,
 * minimize and maximize paths read to size the column.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    public partial class DocumentationView
    {
        #region Constructors

        public DocumentationView()
        {
            InitializeComponent();

            Loaded += (s, a) =>
            {
                var viewModel = (DocumentationViewModel) DataContext;
                viewModel.TextModulePanel.AfterMinimize += TextModulePanelOnAfterMinimize;
                viewModel.TextModulePanel.AfterMaximize += TextModulePanelOnAfterMaximize;
                viewModel.TextModulePanel.RequestInsertTextModule += TextModulePanelOnRequestInsertTextModule;

                // A minimized panel may shrink the column below 240, and the Width stored by the
                // last SizeChanged restores the previous size.
                TextModuleSelectionColumnDefinition.MinWidth = viewModel.TextModulePanel.IsMinimized ? 0 : 240;
                TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
                TextModulePanel.SizeChanged += FrameworkElement_OnSizeChanged;
            };

            Unloaded += (s, a) =>
            {
                var viewModel = (DocumentationViewModel) DataContext;
                viewModel.TextModulePanel.AfterMinimize -= TextModulePanelOnAfterMinimize;
                viewModel.TextModulePanel.AfterMaximize -= TextModulePanelOnAfterMaximize;
                viewModel.TextModulePanel.RequestInsertTextModule -= TextModulePanelOnRequestInsertTextModule;
                TextModulePanel.SizeChanged -= FrameworkElement_OnSizeChanged;
            };
        }

        #endregion

        #region Methods

        private void TextModulePanelOnRequestInsertTextModule(object sender, TextModuleEventArgs args)
        {
            var viewModel = (DocumentationViewModel)DataContext;
            var student = viewModel.CurrentStudent;
            if (student != null)
            {
                var requestedTextModule = args.TextModule;
                if (requestedTextModule != null)
                {
                    bool undefinedFeminity;
                    // The leading space separates the module from preceding text. Evaluate
                    // resolves the text against the current student and sets undefinedFeminity,
                    // and when that is true nothing is inserted.
                    var textModuleText = " " + requestedTextModule.Text.Evaluate(student, out undefinedFeminity, true);
                    if (!undefinedFeminity)
                    {
                        viewModel.TextEditor.InsertText(textModuleText, false);
                        // Only modules with none of the five colour flags that are also not
                        // favourites are recorded as recently used; coloured or favourite modules
                        // are inserted but not recorded.
                        if (!(requestedTextModule.IsYellow || requestedTextModule.IsGreen || requestedTextModule.IsBlue || requestedTextModule.IsViolet || requestedTextModule.IsRed) && requestedTextModule.IsFavorite == false)
                            RecentlyUsed.AddTextModule(requestedTextModule);
                    }
                }
            }
        }

        private void TextModulePanelOnAfterMinimize(object sender, System.EventArgs args)
        {
            var viewModel = (DocumentationViewModel)DataContext;
            TextModuleSplitter.IsEnabled = false;
            // The splitter is disabled and MinWidth drops to 0 so that the collapsed panel's width
            // can take effect and cannot be dragged.
            TextModuleSelectionColumnDefinition.MinWidth = 0;
            TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
        }

        private void TextModulePanelOnAfterMaximize(object sender, System.EventArgs args)
        {
            var viewModel = (DocumentationViewModel)DataContext;
            TextModuleSplitter.IsEnabled = true;
            TextModuleSelectionColumnDefinition.MinWidth = 240;
            TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
        }

        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var view = (FrameworkElement) sender;
            var viewModel = (DocumentationViewModel)DataContext;

            // Stores the rendered width so the Loaded, minimize and maximize handlers can reapply
            // it to the column.
            viewModel.TextModulePanel.Width = view.ActualWidth;
        }

        #endregion
    }
}
