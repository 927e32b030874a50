// Stand-in for the DevExpress interface DevExpress.Mvvm.IMessageBoxService.
namespace DevExpress.Mvvm {
	public interface IMessageBoxService {
		MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
	}

	public static class MessageBoxServiceExtensions {
		public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon) {
			return service.Show(messageBoxText, caption, button, icon, MessageResult.None);
		}
		public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult) {
			return service.Show(messageBoxText, caption, button, icon, defaultResult);
		}
		public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button) {
			return service.Show(messageBoxText, caption, button, MessageIcon.None, MessageResult.None);
		}
	}
}
