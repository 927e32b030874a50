/*
 * Keeps the view model's current entry in step with whichever entry text box gains focus, and lets
 * a button clear and refocus the combo box whose popup opened last.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class CheckedReportEditorView : UserControl
  {
    /// <summary>
    /// Guards against re-entry in case setting CurrentEntry raises GotFocus again.
    /// </summary>
    private bool manualFocus;
    /// <summary>
    /// The combo box whose popup opened most recently; it stays null until a popup opens, so the
    /// button does nothing before then.
    /// </summary>
    private ComboBoxEdit autoWidthComboBox;

    public CheckedReportEditorView()
    {
      InitializeComponent();
    }

    private void TextTextBoxGotFocus(object sender, RoutedEventArgs args)
    {
      if( manualFocus )
        return;

      var control = sender as TextBox;

      // The IsFocused check only updates the view model when the sender itself holds focus.
      if( control != null && control.IsFocused )
      {
        manualFocus = true;
        ( (CheckedReportEditorViewModel)DataContext ).CurrentEntry = (CheckedReportEntry)control.DataContext;
        manualFocus = false;
      }
    }

    private void AutoWidthButtonClick(object sender, RoutedEventArgs args)
    {
      if( autoWidthComboBox == null )
        return;

      // Clearing EditValue before focusing leaves the box empty for a new choice.
      autoWidthComboBox.EditValue = null;
      autoWidthComboBox.Focus();
    }

    private void AutoWidthComboBoxPopupOpened(object sender, RoutedEventArgs args)
    {
      autoWidthComboBox = sender as ComboBoxEdit;
    }
  }
}
