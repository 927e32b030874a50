/*
 * A grid behavior commits a cell edit as soon as a parameter's Type or IsExpression value changes,
 * so the new value reaches the row at once. The template selector then chooses each cell's editor
 * from those two values: a button editor for expressions, otherwise a template for the type.
 */
using System.Linq;
using DevExpress.DataAccess.UI;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterGridBehavior2 : Behavior<TableView> {
        /// <summary>
        /// The names come from property expressions, so they stay correct if the properties are
        /// renamed.
        /// </summary>
        static readonly string[] UpdatableFieldNames = new[] {
            ExpressionHelper.GetPropertyName<IParameterViewModel, System.Type>(x => x.Type),
            ExpressionHelper.GetPropertyName<IParameterViewModel, bool>(x => x.IsExpression)
        };

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.CellValueChanging += OnCellValueChanging;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.CellValueChanging -= OnCellValueChanging;
        }

        /// <summary>
        /// Other columns keep normal editing; only the two listed fields commit while the value is
        /// still changing.
        /// </summary>
        void OnCellValueChanging(object sender, CellValueChangedEventArgs e) {
            if(UpdatableFieldNames.Any(x => x == e.Column.FieldName))
                AssociatedObject.CommitEditing();
        }
    }

    public class ParameterGridTemplateSelector2 : TemplateSelectorBase {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container) {
            var cellData = (EditGridCellData)item;
            var parameter = cellData.RowData.Row as IParameterViewModel;
            // Rows that are not parameter view models get no template.
            if(parameter == null)
                return null;
            return parameter.IsExpression ? ButtonEditTemplate : GetDataTemplate(parameter.Type);
        }
    }
}
