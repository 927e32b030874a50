/*
 * Focuses the password box once the view has loaded, and copies the password into the view model
 * on every change.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class DanisServerView : UserControl
  {
    public DanisServerView()
    {
      InitializeComponent();

      Loaded += (s, a) => PasswordBox.Focus();
    }

    /// <summary>
    /// PasswordBox.Password cannot be data-bound in WPF, so this handler pushes it by hand.
    /// </summary>
    private void PasswordChanged(object sender, RoutedEventArgs args)
    {
      ( (DanisServerViewModel)DataContext ).Password = PasswordBox.Password;
    }
  }
}
