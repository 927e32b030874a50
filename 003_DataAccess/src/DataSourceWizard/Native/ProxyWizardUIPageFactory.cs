/*
 * Resolves wizard pages by type and adapts any page written for the narrower model TModel, so a
 * wizard working over IDataSourceModel can host it.
 */
using System;
using DevExpress.Data.WizardFramework;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
    class ProxyWizardUIPageFactory<TModel> : WizardUIPageFactory<IDataSourceModel>
        where TModel : IDataSourceModel {
        readonly WizardUIPageFactory<TModel> factory;

        public ProxyWizardUIPageFactory() {
            factory = new WizardUIPageFactory<TModel>();
        }

        public override IWizardPage<IDataSourceModel> GetPage(Type pageType) {
            var page = Container.Resolve(pageType);
            if(page is IWizardPage<IDataSourceModel>)
                return (IWizardPage<IDataSourceModel>) page;
            // MakeGenericType enforces the proxy's constraints, so a resolved page that is not an
            // IWizardPage<TModel> fails here with an ArgumentException; otherwise the proxy is
            // constructed with the page as its only argument.
            var pageProxyType = typeof(WizardPageProxy<,>).MakeGenericType(typeof(TModel), page.GetType());
            return (IWizardPage<IDataSourceModel>)Activator.CreateInstance(pageProxyType, new[] {page});
        }
    }
}
