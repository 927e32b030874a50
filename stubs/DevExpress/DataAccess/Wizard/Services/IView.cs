// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Services.IView.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard.Services {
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
