/*
 * Loads the control's XAML content and moves keyboard focus into AccountTextBox once the control
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class NoonCreateAccountView: UserControl
  {
    public NoonCreateAccountView()
    {
      InitializeComponent();

      Loaded += (s, a) => AccountTextBox.Focus();
    }
  }
}
