/*
 * A behavior for a TableView that cancels opening an editor in selected cells of rows whose column
 * data is of the AllColumns kind. For those rows, the alias can be edited only when the aggregate
 * is Count. Sorting type, sort order and group-by are never editable. The aggregate is not
 * editable when the column data names a table. Rows of other kinds are left untouched.
 */
using System;
using System.Linq.Expressions;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryGridEditorsController : Behavior<TableView> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.ShowingEditor += OnShowingEditor;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.ShowingEditor -= OnShowingEditor;
        }
        void OnShowingEditor(object sender, ShowingEditorEventArgs e) {
            // A hard cast: a row of any other type throws InvalidCastException.
            var item = (QueryGridItemData)e.Row;
            var columnDataItem = item.ColumnData;
            if(columnDataItem.ColumnKind == ColumnDataItem.Kind.AllColumns) {
                var fieldName = e.Column.FieldName;
                if(e.Column.FieldName == GetPropertyName(x => x.Alias)) {
                    if(item.Aggregate != AggregationType.Count)
                        e.Cancel = true;
                } else if(fieldName == GetPropertyName(x => x.SortingType) || fieldName == GetPropertyName(x => x.SortOrder) || fieldName == GetPropertyName(x => x.GroupBy))
                    e.Cancel = true;
                else if(fieldName == GetPropertyName(x => x.Aggregate)) {
                    // The aggregate stays editable only when the column data's Table is null.
                    if(columnDataItem.Table != null) e.Cancel = true;
                } 
            }
        }

        /// <summary>
        /// Fixes the source type to QueryGridItemData, so each comparison above names only the
        /// property.
        /// </summary>
        static string GetPropertyName(Expression<Func<QueryGridItemData, object>> property) {
            return ExpressionHelper.GetPropertyName(property);
        }
    }
}
