/*
 * Provides a WPF control that edits a list of join conditions held in a bindable ItemsSource. Its
 * option flags are dependency properties whose defaults are set in the static constructor, which
 * also overrides the default style key so a themed style supplies the visuals. AddCommand and
 * RemoveCommand take a JoinEditorItem and change the bound collection in place. They do nothing
 * unless ItemsSource is an ICollection<JoinEditorItem>.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConditionEditorControl : Control {
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty AllowChangeOperatorTypeProperty;
        public static readonly DependencyProperty AllowChangeMasterTableProperty;
        public static readonly DependencyProperty AllowCopyLeftTableProperty;
        public static readonly DependencyProperty AllowCopyRightTableProperty;
        public static readonly DependencyProperty AllowAddItemsProperty;
        public static readonly DependencyProperty AllowRemoveItemsProperty;

        static ConditionEditorControl() {
            // With these defaults the operator type can be changed, the master table cannot, new
            // rows copy the left table but not the right one, and rows can be added and removed.
            DependencyPropertyRegistrator<ConditionEditorControl>.New()
                .Register((ConditionEditorControl d) => d.ItemsSource, out ItemsSourceProperty, (IEnumerable<JoinEditorItem>)null)
                .Register((ConditionEditorControl d) => d.AllowChangeOperatorType, out AllowChangeOperatorTypeProperty, true)
                .Register((ConditionEditorControl d) => d.AllowChangeMasterTable, out AllowChangeMasterTableProperty, false)
                .Register((ConditionEditorControl d) => d.AllowCopyLeftTable, out AllowCopyLeftTableProperty, true)
                .Register((ConditionEditorControl d) => d.AllowCopyRightTable, out AllowCopyRightTableProperty, false)
                .Register((ConditionEditorControl d) => d.AllowAddItems, out AllowAddItemsProperty, true)
                .Register((ConditionEditorControl d) => d.AllowRemoveItems, out AllowRemoveItemsProperty, true)
                .OverrideDefaultStyleKey();
        }


        private readonly ICommand<JoinEditorItem> addCommand;
        private readonly ICommand<JoinEditorItem> removeCommand;

        public ConditionEditorControl() {
            // Both commands are created once per instance and kept in readonly fields, so
            // AddCommand and RemoveCommand return the same objects for the control's lifetime.
            addCommand = DelegateCommandFactory.Create<JoinEditorItem>(Add);
            removeCommand = DelegateCommandFactory.Create<JoinEditorItem>(Remove);
        }

        public ICommand<JoinEditorItem> AddCommand { get { return addCommand; } }
        public ICommand<JoinEditorItem> RemoveCommand { get { return removeCommand; } }

        public IEnumerable<JoinEditorItem> ItemsSource {
            get { return (IEnumerable<JoinEditorItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool AllowChangeOperatorType {
            get { return (bool)GetValue(AllowChangeOperatorTypeProperty); }
            set { SetValue(AllowChangeOperatorTypeProperty, value); }
        }

        public bool AllowChangeMasterTable {
            get { return (bool)GetValue(AllowChangeMasterTableProperty); }
            set { SetValue(AllowChangeMasterTableProperty, value); }
        }

        public bool AllowCopyLeftTable {
            get { return (bool)GetValue(AllowCopyLeftTableProperty); }
            set { SetValue(AllowCopyLeftTableProperty, value); }
        }

        public bool AllowCopyRightTable {
            get { return (bool)GetValue(AllowCopyRightTableProperty); }
            set { SetValue(AllowCopyRightTableProperty, value); }
        }


        public bool AllowAddItems {
            get { return (bool)GetValue(AllowAddItemsProperty); }
            set { SetValue(AllowAddItemsProperty, value); }
        }

        public bool AllowRemoveItems {
            get { return (bool)GetValue(AllowRemoveItemsProperty); }
            set { SetValue(AllowRemoveItemsProperty, value); }
        }

        /// <summary>
        /// Marks the row the command was invoked on as non-deletable, builds an empty condition
        /// from that row's Tables, copies tables as the flags allow, and appends the new row at the
        /// end of the collection.
        /// </summary>
        void Add(JoinEditorItem item) {
            // A source that is only an IEnumerable, with no ICollection, makes both commands
            // return without any effect.
            var itemsSource = ItemsSource as ICollection<JoinEditorItem>;
            if (itemsSource == null)
                return;

            item.IsDeletable = false;

            JoinEditorItem newItem = ConditionControlHelper.CreateEmptyCondition(item.Tables, true);
            // With the default flags (copy left on, copy right off), the new row starts with the
            // source row's LeftTable, and its RightTable stays as CreateEmptyCondition set it.
            if (AllowCopyLeftTable)
                newItem.LeftTable = item.LeftTable;
            if (AllowCopyRightTable)
                newItem.RightTable = item.RightTable;

            itemsSource.Add(newItem);
        }

        /// <summary>
        /// Removal follows ICollection.Remove, so an item that is not in the collection leaves it
        /// unchanged.
        /// </summary>
        void Remove(JoinEditorItem item) {
            var itemsSource = ItemsSource as ICollection<JoinEditorItem>;
            if (itemsSource == null)
                return;
            // The removed row's IsDeletable flag is not consulted here, so any row-level guard has
            // to come from the template.
            itemsSource.Remove(item);
        }
    }
}
