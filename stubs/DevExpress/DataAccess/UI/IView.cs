// Stand-in for the DevExpress interface DevExpress.DataAccess.UI.IView.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.UI {
	public interface IView<TPresenter> {
		event EventHandler Cancel;
		event EventHandler Ok;
		void BeginUpdate();
		void EndUpdate();
		void RegisterPresenter(TPresenter presenter);
		void Start();
		void Stop();
		void Warning(string message);
	}
}
