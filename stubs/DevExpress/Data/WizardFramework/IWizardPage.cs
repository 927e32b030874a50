// Stand-in for the DevExpress interface DevExpress.Data.WizardFramework.IWizardPage.
using System;

namespace DevExpress.Data.WizardFramework {
	public interface IWizardPage<TModel> {
		bool FinishEnabled { get; }
		TModel Model { get; set; }
		bool MoveNextEnabled { get; }
		object PageContent { get; }
		event EventHandler Changed;
		event EventHandler<WizardPageErrorEventArgs> Error;
		void Begin();
		void Commit();
		Type GetNextPageType();
		bool Validate(out string errorMessage);
	}
}
