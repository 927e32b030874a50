/*
 * Tree-grid variant of the query builder view, which takes its TreeListView from the template's
 * grid part. Renaming a table turns on editing for the current column and opens the editor. Once
 * that editor is shown, its LostFocus is hooked to turn editing off again.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
    [TemplatePart(Name = PART_GridControl, Type = typeof(GridControl))]
    public class LegacyQueryBuilderView : QueryBuilderViewBase {
        const string PART_GridControl = "PART_GridControl";

        static LegacyQueryBuilderView() {
            DependencyPropertyRegistrator<LegacyQueryBuilderView>.New()
                .OverrideDefaultStyleKey();
        }

        TreeListView view;

        protected override void RenameTable(string name) {
            base.RenameTable(name);
            if(this.view == null)
                return;
            // Each handler removes itself after it runs. So one rename enables editing for a
            // single edit session only, and repeated renames do not pile up handlers.
            view.DataControl.CurrentColumn.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
            TreeListEditorEventHandler shownEditor = null;
            shownEditor = (sender_showEditor, event_showEditor) => {
                RoutedEventHandler lostFocus = null;
                lostFocus = (object s, RoutedEventArgs e) => {
                    view.DataControl.CurrentColumn.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                    view.ActiveEditor.LostFocus -= lostFocus;
                };
                view.ActiveEditor.LostFocus += lostFocus;
                view.ShownEditor -= shownEditor;
            };
            view.ShownEditor += shownEditor;
            this.view.ShowEditor();
        }

        #region misc
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            GridControl gridControl = this.GetTemplateChild(PART_GridControl) as GridControl;
            // view stays null if the part is missing or its View is not a TreeListView; in that
            // case RenameTable only calls the base.
            if(gridControl != null)
                view = gridControl.View as TreeListView;
        }
        #endregion misc
    }
}
