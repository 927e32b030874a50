/*
 * Code-behind for the text presetting editor that inserts bracketed placeholders into a text box,
 * either by pressing F5 to F9 in it or by choosing from an actions list in a popup. Both paths end
 * in ExecuteAction, which hands the placeholder to ReportCardViewModel.InsertText.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views {
    /// <summary>
    /// Interaktionslogik für TextPresettingView.xaml
    /// </summary>
    public partial class TextPresettingView : UserControl {

        public TextPresettingView() {
            this.InitializeComponent();
            TextBoxExtension.AssignExtendedContextMenu(TextTextBox);
        }

        private void ActionsButtonClick(Object sender, RoutedEventArgs e) {
            if (sender is Button button) {
                if (button.Tag is Popup popup) {
                    popup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// The chosen entry's text picks the action through its key label, such as "(F7)", and the
        /// target text box comes from the list's Tag.
        /// </summary>
        private void ActionsListBoxSelectionChanged(Object sender, SelectionChangedEventArgs e) {
            if (sender is ListBox listBox) {
                if (listBox.Parent is Popup popup) {
                    popup.IsOpen = false;
                }
                if (listBox.SelectedItem != null) {
                    String item = (String)listBox.SelectedItem;
                    if (item.Contains("(F5)")) ExecuteAction(listBox.Tag as TextBox, Key.F5);
                    if (item.Contains("(F6)")) ExecuteAction(listBox.Tag as TextBox, Key.F6);
                    if (item.Contains("(F7)")) ExecuteAction(listBox.Tag as TextBox, Key.F7);
                    if (item.Contains("(F8)")) ExecuteAction(listBox.Tag as TextBox, Key.F8);
                    if (item.Contains("(F9)")) ExecuteAction(listBox.Tag as TextBox, Key.F9);
                    // Clearing the selection lets the same entry be chosen again; the clear raises
                    // this event once more with a null item, which the check above skips.
                    listBox.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Keys other than F5 to F9 leave text null, so nothing is inserted.
        /// </summary>
        private void ExecuteAction(TextBox textBox, Key key) {
            String text = null;
            if (key == Key.F5) text = "[Vorname]";
            if (key == Key.F6) text = "[Er/Sie]";
            if (key == Key.F7) text = "[Sein/Ihr]";
            if (key == Key.F8) text = "[Seine/Ihre]";
            if (key == Key.F9) text = "[Ihm/Ihr]";
            if (text != null) {
                ReportCardViewModel.InsertText(textBox, text, true, false);
            }
        }

        /// <summary>
        /// Every released key reaches ExecuteAction, which acts only on F5 to F9.
        /// </summary>
        private void TextTextBoxPreviewKeyUp(Object sender, KeyEventArgs e) {
            if (sender is TextBox textBox) {
                this.ExecuteAction(textBox, e.Key);
            }
        }

    }

}
