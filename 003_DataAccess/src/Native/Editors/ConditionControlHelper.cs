/*
 * Static helpers for condition editing. Two overloads project a dictionary of values and captions
 * into menu items whose commands run a selection action. A set of fluent extension methods create
 * and fill JoinEditorItem instances. The shorter Setup overloads all funnel into the four-argument
 * one, passing null for what they omit, and every extension returns the same item, so calls can be
 * chained with SetOperatorType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public static class ConditionControlHelper {
        /// <summary>
        /// Each entry becomes one item whose Value is the key and whose command runs the action
        /// with the command parameter. The caption is taken from the AliasedItem's ItemDisplayName.
        /// </summary>
        public static IEnumerable<ConditionMenuItem<T>> GetContextMenuItems<T>(IDictionary<T, AliasedItem> items, Action<T> action) {
            return items.Select(x => new ConditionMenuItem<T>(x.Key, x.Value.ItemDisplayName, new DelegateCommand<T>(action)));
        }

        /// <summary>
        /// Same projection, with the caption taken directly from the string value. Because Select
        /// is deferred, a new DelegateCommand is made per item on every enumeration.
        /// </summary>
        public static IEnumerable<ConditionMenuItem<T>> GetContextMenuItems<T>(IDictionary<T, string> items, Action<T> action) {
            return items.Select(x => new ConditionMenuItem<T>(x.Key, x.Value, new DelegateCommand<T>(action)));
        }

        /// <summary>
        /// Builds an item from the table map, then sets whether the user may delete it.
        /// </summary>
        public static JoinEditorItem CreateEmptyCondition(IDictionary<AliasedItem, IEnumerable<AliasedItem>> tables, bool isDeletable) {
            var item = JoinEditorItem.Create(tables);
            item.IsDeletable = isDeletable;
            return item;
        }

        /// <summary>
        /// Assigns all four values unconditionally. Calling a shorter overload therefore overwrites
        /// any previously set right table or columns with null.
        /// </summary>
        public static JoinEditorItem Setup(this JoinEditorItem item, AliasedItem leftTable,
            AliasedItem rightTable, AliasedItem leftColumn, AliasedItem rightColumn) {
            item.LeftTable = leftTable;
            item.RightTable = rightTable;
            item.LeftColumn = leftColumn;
            item.RightColumn = rightColumn;
            return item;
        }

        public static JoinEditorItem Setup(this JoinEditorItem item, AliasedItem leftTable,
            AliasedItem rightTable, AliasedItem leftColumn) {
            return item.Setup(leftTable, rightTable, leftColumn, null);
        }

        public static JoinEditorItem Setup(this JoinEditorItem item, AliasedItem leftTable,
            AliasedItem rightTable) {
            return item.Setup(leftTable, rightTable, null, null);
        }

        /// <summary>
        /// Chains through the two-argument overload to the four-argument one. Only LeftTable ends
        /// up non-null.
        /// </summary>
        public static JoinEditorItem Setup(this JoinEditorItem item, AliasedItem leftTable) {
            return item.Setup(leftTable, null);
        }

        public static JoinEditorItem SetOperatorType(this JoinEditorItem item, BinaryOperatorType operatorType) {
            item.OperatorType = operatorType;
            return item;
        }
    }
}
