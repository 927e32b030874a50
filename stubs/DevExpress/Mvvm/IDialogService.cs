// Stand-in for the DevExpress interface DevExpress.Mvvm.IDialogService.
using System.Collections.Generic;

namespace DevExpress.Mvvm {
	public interface IDialogService {
		UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel, object parameter, object parentViewModel);
	}

	public static class DialogServiceExtensions {
		public static UICommand ShowDialog(this IDialogService service, IEnumerable<UICommand> dialogCommands, string title, object viewModel) {
			return service.ShowDialog(dialogCommands, title, null, viewModel, null, null);
		}
		public static MessageResult ShowDialog(this IDialogService service, MessageButton dialogButtons, string title, object viewModel) {
			var result = service.ShowDialog(UICommand.GenerateFromMessageButton(dialogButtons, new DefaultMessageButtonLocalizer()), title, viewModel);
			return result == null ? MessageResult.None : (MessageResult)result.Id;
		}
	}
}
