// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Views.ISaveConnectionPageView.
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Views {
	public interface ISaveConnectionPageView {
		void SetCanSaveToStorage(bool value);
		void SetConnectionUsesServerAuth(bool value);
	}
}
