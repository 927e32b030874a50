/*
 * Pairs a stored-procedure sequence, fixed by reference at construction and returned unchanged by
 * ItemsSource, with a separately settable EditValue list that nothing here fills or checks against
 * that sequence.
 */
using System.Collections.Generic;
using DevExpress.DataAccess.Wizard.Views;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
    public class ChooseEFStoredProceduresViewModel {
        readonly IEnumerable<StoredProcedureViewInfo> itemsSource;

        public ChooseEFStoredProceduresViewModel(IEnumerable<StoredProcedureViewInfo> itemsSource) {
            this.itemsSource = itemsSource;
        }

        public List<object> EditValue { get; set; }
        public IEnumerable<StoredProcedureViewInfo> ItemsSource { get { return itemsSource; } }
    }
}
