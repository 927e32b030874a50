/*
 * A grid behavior that replaces the text shown in the parameter grid's Type column with a name
 * supplied by the ViewModel property. It subscribes to the grid's CustomColumnDisplayText when
 * attached and unsubscribes when detaching, so the handler only runs while the behavior is
 * attached.
 */
using System;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Grid;
using DevExpress.DataAccess.UI;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterEditorGridControlBehavior2 : Behavior<GridControl> {
        public static readonly System.Windows.DependencyProperty ViewModelProperty;

        static ParameterEditorGridControlBehavior2() {
            DependencyPropertyRegistrator<ParameterEditorGridControlBehavior2>.New()
                .Register(d => d.ViewModel, out ViewModelProperty, null);
        }

        public IParametersGridViewModel ViewModel {
            get { return (IParametersGridViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.CustomColumnDisplayText += OnCustomColumnDisplayText;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.CustomColumnDisplayText -= OnCustomColumnDisplayText;
        }

        void OnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
            // The column is matched by the field name derived from IParameterViewModel's Type
            // property expression, not by a literal string.
            if(e.Column.FieldName == ExpressionHelper.GetPropertyName<IParameterViewModel, Type>(x => x.Type)) {
                IParameterViewModel gridRecord = e.Row as IParameterViewModel;
                // Rows that are not parameter view models keep their default text.
                if(gridRecord == null) return;
                // Do runs the lambda only when ViewModel is not null. With no view model, the
                // grid's own text stays.
                ViewModel.Do(x => {
                    e.DisplayText = x.GetDisplayName(gridRecord);
                });
            }
        }
    }
}
