// Stand-in for the DevExpress interface DevExpress.Data.WizardFramework.IWizardView.
using System;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.Data.WizardFramework {
	public interface IWizardView {
		event EventHandler Cancel;
		event EventHandler Finish;
		event EventHandler Next;
		event EventHandler Previous;
		void EnableFinish(bool enable);
		void EnableNext(bool enable);
		void EnablePrevious(bool enable);
		void SetPageContent(object content);
		void ShowError(string error);
	}
}
