// Stand-in for the DevExpress interface DevExpress.Mvvm.IMessageButtonLocalizer.
namespace DevExpress.Mvvm {
	public interface IMessageButtonLocalizer {
		string Localize(MessageResult button);
	}
}
