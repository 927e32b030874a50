/*
 * Rewrites the text of the result-type column in a parameter grid. For each ParameterViewModel row
 * it shows a readable type name instead of the raw value. The CustomColumnDisplayText handler is
 * added on attach and removed on detach.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterEditorGridControlBehavior : Behavior<GridControl> {
        /// <summary>
        /// Being static, this caption is read once when the type is initialized and does not follow
        /// later localizer changes.
        /// </summary>
        static string UnknownTypeString =DevExpress.DataAccess.Localization.DataAccessLocalizer.GetString(DevExpress.DataAccess.Localization.DataAccessStringId.AddParameterDialogSortTypeUnknown);

        //Methods
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.CustomColumnDisplayText += OnCustomColumnDisplayText;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.CustomColumnDisplayText -= OnCustomColumnDisplayText;
        }
        void OnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
            // Only the column bound to ParameterResultType is rewritten; other columns and
            // non-parameter rows keep the grid's default text.
            if(e.Column.FieldName == ExpressionHelper.GetPropertyName<ParameterViewModel, System.Type>(x => x.ParameterResultType)) {
                var row = e.Row as ParameterViewModel;
                if(row != null) {
                    // Expression parameters use the Expression's ResultType, and the others use
                    // Type; a missing value or type shows the unknown caption. Generic types get
                    // TypeNamesHelper's short name. Others use the ParameterTypes caption, falling
                    // back to the full name, for example "System.Int32" when no caption exists.
                    string columnDisplayText = row.IsExpression ? row.Value == null ? UnknownTypeString :
                        ((DevExpress.DataAccess.Expression)row.Value).ResultType == null ? UnknownTypeString : ((DevExpress.DataAccess.Expression)row.Value).ResultType.IsGenericType
                        ? DevExpress.DataAccess.Native.ObjectBinding.TypeNamesHelper.ShortName(((DevExpress.DataAccess.Expression)row.Value).ResultType)
                        : ListsWithNamesValues.ParameterTypes.GetValueOrDefault(((DevExpress.DataAccess.Expression)row.Value).ResultType,
                            ((DevExpress.DataAccess.Expression)row.Value).ResultType.FullName)
                        : row.Type == null ? UnknownTypeString :
                        row.Type.IsGenericType ? DevExpress.DataAccess.Native.ObjectBinding.TypeNamesHelper.ShortName(row.Type) : ListsWithNamesValues.ParameterTypes.GetValueOrDefault(row.Type, row.Type.FullName);
                    e.DisplayText = columnDisplayText;
                }
            }
        }

    } 
}
