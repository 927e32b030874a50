/*
 * Pushes each password box's text into the PasswordViewModel in DataContext whenever that box's
 * change handler fires, so values flow one way from view to view model. Once the control is
 * loaded, focus goes to the current-password box.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class PasswordView : UserControl
    {
        public PasswordView()
        {
            InitializeComponent();
            Loaded += (s, a) => CurrentPasswordBox.Focus();
        }

        /// <summary>
        /// The cast throws if DataContext is not a PasswordViewModel.
        /// </summary>
        private void CurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PasswordViewModel)DataContext).CurrentPassword = CurrentPasswordBox.Password;
        }

        private void NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PasswordViewModel)DataContext).NewPassword = NewPasswordBox.Password;
        }

        private void ConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PasswordViewModel)DataContext).ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
