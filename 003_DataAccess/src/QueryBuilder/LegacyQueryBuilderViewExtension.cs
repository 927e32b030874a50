/*
 * Lets XAML create a LegacyQueryBuilderView through markup-extension syntax; each ProvideValue
 * call returns a new instance.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
    public class LegacyQueryBuilderViewExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new DevExpress.Xpf.DataAccess.QueryBuilder.LegacyQueryBuilderView();
        }

    }
}
