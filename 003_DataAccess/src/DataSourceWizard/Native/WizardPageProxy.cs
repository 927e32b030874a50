/*
 * Makes a page written for the narrower model TModel usable wherever an
 * IWizardPage<IDataSourceModel> is expected. Every member forwards to the wrapped page, and only
 * the Model setter converts, narrowing the incoming IDataSourceModel to TModel.
 */
using System;
using DevExpress.Data.WizardFramework;
using DevExpress.DataAccess.Wizard.Model;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
    class WizardPageProxy<TModel, TPage> : IWizardPage<IDataSourceModel>
        where TPage : IWizardPage<TModel>
        where TModel : class, IDataSourceModel{
        readonly IWizardPage<TModel> page;

        public WizardPageProxy(IWizardPage<TModel> page) {
            this.page = page;
        }

        public bool FinishEnabled {
            get { return page.FinishEnabled; }
        }

        public IDataSourceModel Model {
            get { return page.Model; }
            // The "as" cast gives null for a model that is not a TModel, so the wrapped page
            // receives null instead of an exception being thrown.
            set { page.Model = value as TModel; }
        }

        public bool MoveNextEnabled {
            get { return page.MoveNextEnabled; }
        }

        public object PageContent {
            get { return page.PageContent; }
        }

        public event EventHandler Changed {
            // Handlers are attached to the wrapped page itself, so the wrapped page raises them
            // rather than the proxy, and removal must go through the same page.
            add { page.Changed += value; }
            remove { page.Changed -= value; }
        }

        public event EventHandler<WizardPageErrorEventArgs> Error {
            add { page.Error += value; }
            remove { page.Error -= value; }
        }

        public void Begin() {
            page.Begin();
        }

        public void Commit() {
            page.Commit();
        }

        public Type GetNextPageType() {
            return page.GetNextPageType();
        }

        public bool Validate(out string errorMessage) {
            return page.Validate(out errorMessage);
        }
    }
}
