/*
 * A behavior for a GridControl that rewrites the displayed text of query-grid cells without
 * changing their values. It subscribes to CustomColumnDisplayText in OnAttached and unsubscribes
 * in OnDetaching. Column-data cells show a localized all-columns string for the AllColumns kind;
 * otherwise they show the display name for the table and column pair. Table cells show a localized
 * custom-expression string when the table is null. Aggregate cells holding None show empty text.
 * Display names come from DisplayNameProvider only in light mode with a provider set. In every
 * other case they fall back to the last name in the path.
 */
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryGridBehavior : Behavior<GridControl> {
        public static readonly System.Windows.DependencyProperty DisplayNameProviderProperty;
        public static readonly System.Windows.DependencyProperty UseQueryBuilderLightProperty;
        static QueryGridBehavior() {
            DependencyPropertyRegistrator<QueryGridBehavior>.New()
                .Register(d => d.DisplayNameProvider, out DisplayNameProviderProperty, null)
                .Register(d => d.UseQueryBuilderLight, out UseQueryBuilderLightProperty, false);
        }

        public bool UseQueryBuilderLight {
            get {
                return (bool)GetValue(UseQueryBuilderLightProperty);
            }
            set {
                SetValue(UseQueryBuilderLightProperty, value);
            }
        }

        public IDisplayNameProvider DisplayNameProvider {
            get {
                return (IDisplayNameProvider)GetValue(DisplayNameProviderProperty);
            }
            set {
                SetValue(DisplayNameProviderProperty, value);
            }
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.CustomColumnDisplayText += QueryGridCustomColumnDisplayText;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.CustomColumnDisplayText -= QueryGridCustomColumnDisplayText;
        }
        void QueryGridCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
            // Field names are compared with names taken from property expressions, so renaming a
            // QueryGridItemData property keeps these checks in step.
            if(e.Column.FieldName == ExpressionHelper.GetPropertyName<QueryGridItemData, ColumnDataItem>(x => x.ColumnData)) {
                var row = e.Row as QueryGridItemData;
                // Rows of any other type keep the grid's default text.
                if(row == null) return;

                e.DisplayText = row.ColumnData.ColumnKind == ColumnDataItem.Kind.AllColumns
                    ? DataAccessLocalizer.GetString(DataAccessStringId.SelectTable_AllColumns)
                    : GetDisplayName(new string[] { row.Table, row.ColumnData.Column });
            } else if(e.Column.FieldName == ExpressionHelper.GetPropertyName<QueryGridItemData, string>(x => x.Table)) {
                var tableName = (string)e.Value;
                e.DisplayText = tableName == null
                    ? DataAccessLocalizer.GetString(DataAccessStringId.FilterEditor_CustomExpression)
                    : GetDisplayName(new[] { tableName });
            } else if(e.Column.FieldName == ExpressionHelper.GetPropertyName<QueryGridItemData, AggregationType>(x => x.Aggregate)
                      && (AggregationType)e.Value == AggregationType.None) {
                e.DisplayText = string.Empty;
            }
        }

        string GetDisplayName(string[] fieldAccessors) {
            // For example, the path Orders, Id gives Id when light mode is off or no provider is
            // set.
            if(!UseQueryBuilderLight || DisplayNameProvider == null) return fieldAccessors.Last();
            // A provider returning null for a path falls back to the last name, as above.
            return DisplayNameProvider.GetFieldDisplayName(fieldAccessors) ?? fieldAccessors.Last();
        }
    }
}
