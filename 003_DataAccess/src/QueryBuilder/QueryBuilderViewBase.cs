/*
 * Base for query builder controls: it gives the template fixed commands and relation methods, and
 * each one forwards to QueryBuilderViewModel. Commands that take integer ids find items in the
 * view model's Selection to get table and column names. Items with Parent -1 are tables; the
 * others are columns of the item whose Id equals their Parent. Editor factories and confirmation
 * callbacks are passed into the view model and use QueryBuilderUI, so EnsureQueryBuilderUI must
 * run before those paths. QueryBuilderViewModel must be set before any command or relation method
 * is used.
 */
namespace DevExpress.Xpf.DataAccess.QueryBuilder
{
    #region Using

    using System.Collections.Generic;
    using System.Linq;
    using Diagram.Native;
    using DevExpress.Data;
    using DevExpress.DataAccess.Native.Sql.QueryBuilder;
    using DevExpress.DataAccess.UI.Localization;

    using DevExpress.Mvvm;
    using DevExpress.Mvvm.Native;
    using DevExpress.Mvvm.POCO;
    using DevExpress.Mvvm.UI.Native;
    using DevExpress.Xpf.DataAccess.Native;
    using DevExpress.Xpf.Diagram;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    public abstract class QueryBuilderViewBase : Control
    {
        public static readonly DependencyProperty QueryBuilderViewModelProperty;

        /// <summary>
        /// Registers the view model property with a change callback that calls the virtual
        /// OnQueryBuilderViewModelChanged hook, and overrides the default style key.
        /// </summary>
        static QueryBuilderViewBase()
        {
            DependencyPropertyRegistrator<QueryBuilderViewBase>.New()
                .Register(d => d.QueryBuilderViewModel, out QueryBuilderViewModelProperty, null, d =>
                {
                    d.OnQueryBuilderViewModelChanged();
                })
                .OverrideDefaultStyleKey();
        }

        /// <summary>
        /// Created once in the constructor, so each command property returns the same instance for
        /// the control's whole lifetime and bindings never see it change.
        /// </summary>
        private readonly ICommand<string> addSelectedItemCommand;
        private readonly ICommand<string> removeTableCommand;
        private readonly ICommand<string> renameTableCommand;
        private readonly ICommand<string> onEditJoinCommand;
        private readonly ICommand<int> joinTableCommand;

        private readonly ICommand<int[]> selectItemsCommand;
        private readonly ICommand<int[]> deselectItemsCommand;
        private readonly ICommand<int[]> changeSortedAscCommand;
        private readonly ICommand<int[]> changeSortedDescCommand;
        private readonly ICommand<int[]> changeGroupedByCommand;

        /// <summary>
        /// Each command wraps a protected or private method; derived classes change behavior by
        /// overriding the method, not by replacing the command.
        /// </summary>
        protected QueryBuilderViewBase()
        {
            addSelectedItemCommand = DelegateCommandFactory.Create<string>(AddSelectedItem);
            removeTableCommand = DelegateCommandFactory.Create<string>(RemoveTable);
            renameTableCommand = DelegateCommandFactory.Create<string>(RenameTable);
            onEditJoinCommand = DelegateCommandFactory.Create<string>(OnEditJoin);
            joinTableCommand = DelegateCommandFactory.Create<int>(JoinTable);
            selectItemsCommand = DelegateCommandFactory.Create<int[]>(SelectItems);
            deselectItemsCommand = DelegateCommandFactory.Create<int[]>(DeselectItems);
            changeSortedAscCommand = DelegateCommandFactory.Create<int[]>(ChangeSortedAsc);
            changeSortedDescCommand = DelegateCommandFactory.Create<int[]>(ChangeSortedDesc);
            changeGroupedByCommand = DelegateCommandFactory.Create<int[]>(ChangeGroupedBy);
        }

        public QueryBuilderViewModel QueryBuilderViewModel
        {
            get { return (QueryBuilderViewModel)GetValue(QueryBuilderViewModelProperty); }
            set { SetValue(QueryBuilderViewModelProperty, value); }
        }

        /// <summary>
        /// Empty in the base class; derived views override it to react when a new view model is
        /// assigned.
        /// </summary>
        protected virtual void OnQueryBuilderViewModelChanged()
        {
            
        }

        public ICommand<string> AddSelectedItemCommand
        {
            get { return addSelectedItemCommand; }
        }

        public ICommand<string> RemoveTableCommand
        {
            get { return removeTableCommand; }
        }

        public ICommand<string> RenameTableCommand
        {
            get { return renameTableCommand; }
        }

        public ICommand<string> OnEditJoinCommand
        {
            get { return onEditJoinCommand; }
        }

        public ICommand<int> JoinTableCommand
        {
            get { return joinTableCommand; }
        }

        public ICommand<int[]> SelectItemsCommand
        {
            get { return selectItemsCommand; }
        }

        public ICommand<int[]> DeselectItemsCommand
        {
            get { return deselectItemsCommand; }
        }

        public ICommand<int[]> ChangeSortedAscCommand
        {
            get { return changeSortedAscCommand; }
        }

        public ICommand<int[]> ChangeSortedDescCommand
        {
            get { return changeSortedDescCommand; }
        }

        public ICommand<int[]> ChangeGroupedByCommand
        {
            get { return changeGroupedByCommand; }
        }

        /// <summary>
        /// Supplies the join editor dialog, message box service, light-mode flag and display name
        /// provider; it is set through EnsureQueryBuilderUI.
        /// </summary>
        internal IQueryBuilderUI QueryBuilderUI { get; set; }

        /// <summary>
        /// Passes CircularRelationWarning so the view model can report a relation that would close
        /// a cycle.
        /// </summary>
        public void AddRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName)
        {
            QueryBuilderViewModel.OnAddRelation(parentTableName, parentColumnName, nestedTableName, nestedColumnName,
                CircularRelationWarning);
        }

        /// <summary>
        /// Opens the editor without add or remove buttons and asks for confirmation before changing
        /// the join type.
        /// </summary>
        public void EditRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName)
        {
            QueryBuilderViewModel.OnEditRelation(parentTableName, parentColumnName, nestedTableName, nestedColumnName, CreateRelationEditorView,
                ConfirmJoinTypeUpdating);
        }

        /// <summary>
        /// The view model calls ConfirmTablesRemoving with the affected table names and goes ahead
        /// only if it returns true.
        /// </summary>
        public void RemoveRelation(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName)
        {
            QueryBuilderViewModel.OnRemoveRelation(parentTableName, parentColumnName, nestedTableName, nestedColumnName, ConfirmTablesRemoving);
        }

        #region Command Operations

        protected virtual void AddSelectedItem(string tableName)
        {
            // Adding a table may need a join editor, so the full editor factory is passed along.
            QueryBuilderViewModel.OnTableAddToSelection(tableName, CreateJoinEditorView);
        }

        protected virtual void JoinTable(int id)
        {
            // The id must match an item in Selection, and so must that item's Parent; otherwise
            // First throws.
            var row = QueryBuilderViewModel.Selection.First(x => x.Id == id);
            var nestedTableName = row.Name;
            var parentTableName = QueryBuilderViewModel.Selection.First(x => x.Id == row.Parent).Name;
            QueryBuilderViewModel.OnJoinWithForeignKey(parentTableName, nestedTableName);
        }

        /// <summary>
        /// Join editor where the user can add and remove condition rows.
        /// </summary>
        protected virtual IJoinEditorView CreateJoinEditorView()
        {
            var displayNameProvider = GetDisplayNameProvider();
            return new DevExpress.Xpf.DataAccess.Native.Editors.JoinEditorView(QueryBuilderUI.JoinEditorDialogAccessor, displayNameProvider)
            {
                AllowAddItems = true,
                AllowRemoveItems = true
            };
        }

        /// <summary>
        /// Same editor as CreateJoinEditorView but with adding and removing rows turned off, so an
        /// existing relation can only be edited.
        /// </summary>
        protected virtual IJoinEditorView CreateRelationEditorView()
        {
            var displayNameProvider = GetDisplayNameProvider();
            return new DevExpress.Xpf.DataAccess.Native.Editors.JoinEditorView(QueryBuilderUI.JoinEditorDialogAccessor, displayNameProvider)
            {
                AllowAddItems = false,
                AllowRemoveItems = false
            };
        }

        protected virtual void RemoveTable(string name)
        {
            QueryBuilderViewModel.OnTableRemoveFromSelection(name, ConfirmTablesRemoving);
        }

        protected virtual void RenameTable(string name)
        {
        }

        /// <summary>
        /// Gives the provider only when light mode is on and a provider exists; in every other case
        /// it gives null.
        /// </summary>
        IDisplayNameProvider GetDisplayNameProvider()
        {
            return !QueryBuilderUI.UseLightMode || QueryBuilderUI.DisplayNameProvider == null ? null : QueryBuilderUI.DisplayNameProvider;
        }

        void OnEditJoin(string name)
        {
            QueryBuilderViewModel.OnEditJoin(name, CreateJoinEditorView);
        }

        /// <summary>
        /// Adds each matched item to the query grid. A table item (Parent -1) is passed with a null
        /// column name; a column item is passed with its parent table's name and its own name.
        /// </summary>
        protected virtual void SelectItems(int[] ids)
        {
            // Ids with no matching item in Selection are ignored; items are visited in Selection
            // order, not id order.
            var items = QueryBuilderViewModel.Selection.Where(item => ids.Any(x => x == item.Id));
            foreach(var item in items) {
                string tableName;
                string columnName = null;
                if(item.Parent == -1) 
                    tableName = item.Name;
                else {
                    // Single throws unless exactly one item carries the parent id.
                    tableName = QueryBuilderViewModel.Selection.Single(x => x.Id == item.Parent).Name;
                    columnName = item.Name;
                }
                QueryBuilderViewModel.OnColumnAddToQueryGrid(-1, tableName, columnName, true);
            }
        }

        /// <summary>
        /// Only clears each matched item's Selected flag directly; nothing else is called on the
        /// view model.
        /// </summary>
        protected virtual void DeselectItems(int[] ids)
        {
            var items = QueryBuilderViewModel.Selection.Where(item => ids.Any(x => x == item.Id));
            foreach(var item in items) {
                item.Selected = false;
            }
        }

        /// <summary>
        /// Expects every id to be a column: Single must find exactly one item whose Id equals the
        /// column's Parent, or it throws.
        /// </summary>
        protected virtual void ChangeSortedAsc(int[] ids)
        {
            var items = QueryBuilderViewModel.Selection.Where(item => ids.Any(x => x == item.Id));
            foreach(var item in items) {
                var parentTableName = QueryBuilderViewModel.Selection.Single(x => x.Id == item.Parent).Name;
                var columnName = item.Name;
                QueryBuilderViewModel.OnColumnChangeSortedAsc(parentTableName, columnName);
            }
        }

        protected virtual void ChangeSortedDesc(int[] ids)
        {
            var items = QueryBuilderViewModel.Selection.Where(item => ids.Any(x => x == item.Id));
            foreach(var item in items) {
                var parentTableName = QueryBuilderViewModel.Selection.Single(x => x.Id == item.Parent).Name;
                var columnName = item.Name;
                QueryBuilderViewModel.OnColumnChangeSortedDesc(parentTableName, columnName);
            }
        }

        /// <summary>
        /// Same lookup as the sorting commands, but toggles grouping for each matched column.
        /// </summary>
        protected virtual void ChangeGroupedBy(int[] ids)
        {
            var items = QueryBuilderViewModel.Selection.Where(item => ids.Any(x => x == item.Id));
            foreach(var item in items) {
                var parentTableName = QueryBuilderViewModel.Selection.Single(x => x.Id == item.Parent).Name;
                var columnName = item.Name;
                QueryBuilderViewModel.OnColumnChangeGroupBy(parentTableName, columnName);
            }
        }

        #endregion

        #region IQueryBuilderUI

        /// <summary>
        /// Must be called before any path that opens an editor or a message box, since those read
        /// QueryBuilderUI.
        /// </summary>
        internal void EnsureQueryBuilderUI(IQueryBuilderUI queryBuilderUI)
        {
            QueryBuilderUI = queryBuilderUI;
        }

        /// <summary>
        /// Returns true only when the user clicks OK; if the message box callback never runs, the
        /// result stays false and the removal is refused.
        /// </summary>
        bool ConfirmTablesRemoving(IEnumerable<string> tables)
        {
            var confirm = false;
            // Each table becomes a tab-indented bullet, joined with a comma and newline, and a
            // period closes the list: tables A and B give "\t• A,\n\t• B.\n".
            var message = string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryDesignControlRemoveTables), string.Join(",\n", tables.Select(x => String.Format("\t• {0}", x))) + ".\n");
            QueryBuilderUI.MessageBoxAccessor.DoWithService(
                (IMessageBoxService dialog) =>
                {
                    if (dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OKCancel, MessageIcon.Warning) ==
                        MessageResult.OK)
                    {
                        confirm = true;
                    }
                });

            return confirm;
        }

        /// <summary>
        /// Same OK-only rule as ConfirmTablesRemoving, with a message that names the parent table
        /// and the nested table.
        /// </summary>
        bool ConfirmJoinTypeUpdating(string parentTableName, string nestedTableName)
        {
            var confirm = false;
            var message =
                string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilderJoinTypeUpdatingConfirmation), parentTableName, nestedTableName);
            QueryBuilderUI.MessageBoxAccessor.DoWithService(dialog =>
            {
                if(dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OKCancel,
                    MessageIcon.Warning) == MessageResult.OK) {
                    confirm = true;
                }
            });
            return confirm;
        }

        /// <summary>
        /// Only shows a warning with a single OK button; it returns nothing, so the view model gets
        /// no answer from the user.
        /// </summary>
        void CircularRelationWarning(string parentTableName, string parentColumnName, string nestedTableName, string nestedColumnName)
        {
            QueryBuilderUI.MessageBoxAccessor.DoWithService(dialog =>
                dialog.ShowMessage(
                    string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilderCircularRelationWarning),
                        parentTableName, parentColumnName, nestedTableName, nestedColumnName),
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, 
                    MessageIcon.Warning));
        }

        #endregion
    }
}
