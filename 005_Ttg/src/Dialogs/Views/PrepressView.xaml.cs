/*
 * Code-behind for the prepress dialog. When a view model arrives, it scrolls the selected detail
 * template into view. It opens the duplex-printing PDF from the Help folder under the binaries.
 * Its button handler closes the judgement combo box popup and then asks the view model to
 * recompute page-break judgements.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class PrepressView : UserControl
    {
        public PrepressView()
        {
            InitializeComponent();
            DataContextChanged += (s, a) =>
            {
                if (DataContext != null)
                {
                    // Late-bound access, so a view model without SelectedDetailTemplate fails only
                    // at run time.
                    dynamic viewModel = DataContext;
                    MainTemplateListBox.ScrollIntoView(viewModel.SelectedDetailTemplate);
                }
            };
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs args)
        {
            // A failed launch, such as a missing file, is shown as an error dialog instead of
            // propagating.
            try { System.Diagnostics.Process.Start(Path.Combine(Engine.IO.Folder.Bin, "Help\\Duplex.pdf")); }
            catch (Win32Exception exception) { Dialog.ShowError("Die Anleitung für den Duplex-Druck konnte nicht geöffnet werden", Text.Resources.Strings.ErrorRetry, exception); }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs args)
        {
            JudgementComboBox.StaysPopupOpen = false;
            JudgementComboBox.ClosePopup();
            (DataContext as PrepressViewModel)?.UpdatePageBreakJudgements();
        }
    }
}
