// Stand-in for the DevExpress class DevExpress.DataAccess.Wizard.Presenters.WizardUIPageFactory.
using System;

namespace DevExpress.DataAccess.Wizard.Presenters {
	public class WizardUIPageFactory<TModel> {
		public WizardUIPageFactory() {
			Container = new DevExpress.Utils.IoC.IntegrityContainer();
		}
		public DevExpress.Utils.IoC.IntegrityContainer Container { get; set; }
		public virtual DevExpress.Data.WizardFramework.IWizardPage<TModel> GetPage(Type pageType) {
			return (DevExpress.Data.WizardFramework.IWizardPage<TModel>)Container.Resolve(pageType);
		}
	}
}
