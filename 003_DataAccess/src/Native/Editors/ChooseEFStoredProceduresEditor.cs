/*
 * A templated control with two dependency properties: a sequence of stored procedure descriptions
 * to choose from, and an edit value that holds the selection. The edit value binds two-way by
 * default, so a bound source receives changes made through the control's template without setting
 * the binding mode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ChooseEFStoredProceduresEditor : Control {
        public static readonly DependencyProperty EditValueProperty;
        public static readonly DependencyProperty ItemsSourceProperty;

        static ChooseEFStoredProceduresEditor() {
            // The EditValue default is a single List instance given here as metadata. Every
            // control that never sets its own value shares that same list.
            DependencyPropertyRegistrator<ChooseEFStoredProceduresEditor>.New()
                .Register(d => d.EditValue, out EditValueProperty, new List<object>(),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .Register(d => d.ItemsSource, out ItemsSourceProperty, (IEnumerable<StoredProcedureViewInfo>)null)
                .OverrideDefaultStyleKey();
        }

        public List<object> EditValue {
            get { return (List<object>)GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public IEnumerable<StoredProcedureViewInfo> ItemsSource {
            get { return (IEnumerable<StoredProcedureViewInfo>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }
}
