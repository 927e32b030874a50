/*
 * Code-behind for the Teamwork view: it runs the view model's start command when the view is
 * loaded and turns each password edit into DPAPI-protected bytes for the current user on the login
 * view model.
 */
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Noon.Actions;

namespace Jalbebex.Ttg.Noon
{
	public partial class NoonView : UserControl
	{
		public NoonView()
		{
			InitializeComponent();

			// Teamwork startet, sobald der Arbeitsbereich zum ersten Mal angezeigt wird.
			Loaded += (s, a) =>
			{
				var viewModel = DataContext as NoonViewModel;
				// Loaded can fire again when the view re-enters the visual tree, and CanExecute
				// decides whether a repeated start happens.
				if (viewModel != null && viewModel.StartCommand.CanExecute(null))
					viewModel.StartCommand.Execute(null);
			};
		}

		private void LoginPasswordChanged(object sender, RoutedEventArgs e)
		{
			var passwordBox = (PasswordBox)sender;
			((LoginViewModel)passwordBox.DataContext).ProtectedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes(passwordBox.Password), Encoding.UTF8.GetBytes("Mr. Fusion"), DataProtectionScope.CurrentUser);
		}
	}
}
