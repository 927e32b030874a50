// Stand-in for the DevExpress class DevExpress.Mvvm.DefaultMessageButtonLocalizer.
namespace DevExpress.Mvvm {
	public class DefaultMessageButtonLocalizer : IMessageButtonLocalizer {
		public string Localize(MessageResult button) {
			return button.ToString();
		}
	}
}
