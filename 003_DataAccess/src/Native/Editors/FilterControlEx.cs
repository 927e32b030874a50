/*
 * A FilterControl whose column captions can come from a display name provider. When a provider is
 * set, the base caption is split at dots into a table and a field. The provider's name for that
 * pair is used, falling back to "table.field".
 */
using System.Windows;
using DevExpress.Data;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Editors.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class FilterControlEx : FilterControl {
        public static readonly DependencyProperty DisplayNameProviderProperty;

        static FilterControlEx() {
            DependencyPropertyRegistrator<FilterControlEx>.New()
                .Register(d => d.DisplayNameProvider, out DisplayNameProviderProperty, null);
        }

        public IDisplayNameProvider DisplayNameProvider {
            get { return (IDisplayNameProvider)GetValue(DisplayNameProviderProperty); }
            set { SetValue(DisplayNameProviderProperty, value); }
        }

        protected override string GetDefaultColumnCaption(IClauseNode node) {
            string defaultColumnCaption = base.GetDefaultColumnCaption(node);
            if(DisplayNameProvider != null) {
                // The caption "Orders.Total" gives table Orders and field Total.
                // "Orders.Customer.Name" yields only Orders and Customer. A caption with no dot
                // throws IndexOutOfRangeException at index 1.
                string[] splittedDefaultColumnName = defaultColumnCaption.Split('.');
                string tableName = splittedDefaultColumnName[0];
                string fieldName = splittedDefaultColumnName[1];
                return DisplayNameProvider.GetFieldDisplayName(new[] { tableName, fieldName }) ?? string.Format("{0}.{1}", tableName, fieldName);
            }
            return defaultColumnCaption;
        }
    }
}
