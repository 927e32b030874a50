/*
 * Makes edits to a parameter's IsExpression or Type cells reach the row at once, by posting the
 * active editor's value while the cell is still changing. The handler is added on attach and
 * removed on detach, with a null-view guard.
 */
using System;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterGridBehavior : Behavior<TableView> {

        //Methods
        protected override void OnAttached() {
            base.OnAttached();
            if(AssociatedObject == null)
                return;
            AssociatedObject.CellValueChanging += OnCellValueChanging;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            if(AssociatedObject == null)
                return;
            AssociatedObject.CellValueChanging -= OnCellValueChanging;
        }
        void OnCellValueChanging(object sender, CellValueChangedEventArgs e) {
            if(e.Column.FieldName == ExpressionHelper.GetPropertyName<ParameterViewModel, bool>(x => x.IsExpression) ||
                e.Column.FieldName == ExpressionHelper.GetPropertyName<ParameterViewModel, Type>(x => x.Type)) {
                // ParameterGridTemplateSelector picks cell editors from IsExpression and Type, so
                // posting early lets the other cells switch templates without waiting for the edit
                // to end.
                AssociatedObject.PostEditor();
            }
        }


    } 
}
