// Stand-in for the DevExpress class DevExpress.Xpf.Core.DialogService.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Core {
	public class DialogService : DevExpress.Mvvm.UI.Interactivity.Behavior<FrameworkElement>, DevExpress.Mvvm.IDialogService {
		public DataTemplate ViewTemplate { get; set; }
		/// <summary>
		/// documentType, parameter and parentViewModel are ignored here; DevExpress resolves the
		/// view from documentType.
		/// </summary>
		public DevExpress.Mvvm.UICommand ShowDialog(IEnumerable<DevExpress.Mvvm.UICommand> dialogCommands, string title, string documentType, object viewModel, object parameter, object parentViewModel) {
			var commands = dialogCommands.ToList();
			var window = new ThemedWindow { Title = title, Owner = AssociatedObject == null ? null : Window.GetWindow(AssociatedObject), Content = viewModel, ContentTemplate = ViewTemplate };
			var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			DevExpress.Mvvm.UICommand result = null;
			foreach(var command in commands) {
				var current = command;
				var button = new Button { Content = current.Caption, IsDefault = current.IsDefault, IsCancel = current.IsCancel };
				button.Click += (s, e) => {
					var args = new System.ComponentModel.CancelEventArgs();
					if(current.Command != null && current.Command.CanExecute(args))
						current.Command.Execute(args);
					if(args.Cancel)
						return;
					result = current;
					window.Close();
				};
				panel.Children.Add(button);
			}
			window.Content = new DockPanel { Children = { panel, new ContentPresenter { Content = viewModel, ContentTemplate = ViewTemplate } } };
			DockPanel.SetDock(panel, Dock.Bottom);
			window.ShowDialog();
			return result;
		}
	}
}
