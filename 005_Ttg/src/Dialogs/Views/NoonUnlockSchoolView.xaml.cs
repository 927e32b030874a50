/*
 * Loads the control's XAML content, focuses AdminPasswordBox on load, and copies the text of both
 * password boxes into the NoonUnlockSchoolViewModel held in DataContext on every change.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class NoonUnlockSchoolView: UserControl
  {
    public NoonUnlockSchoolView()
    {
      InitializeComponent();

      Loaded += (s, a) => AdminPasswordBox.Focus();
    }

    /// <summary>
    /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
    /// pushed by hand; the cast throws if DataContext is not a NoonUnlockSchoolViewModel.
    /// </summary>
    private void AdminPasswordChanged(object sender, RoutedEventArgs e)
    {
      ((NoonUnlockSchoolViewModel)DataContext).AdminPassword = AdminPasswordBox.Password;
    }

    private void AdminPasswordConfirmationChanged(object sender, RoutedEventArgs e)
    {
      ((NoonUnlockSchoolViewModel)DataContext).AdminPasswordConfirmation = AdminPasswordConfirmationBox.Password;
    }
  }
}
