/*
 * A control for editing one join condition: a left table and column, a comparison operator, and a
 * right table and column, each chosen from a context menu. Tables maps each table to its columns.
 * Setting it builds both table menus. Choosing a table on either side fires a change callback,
 * which builds that side's column menu and rebuilds the opposite table menu without the chosen
 * table. Every menu item holds a command whose action writes the picked value back to the matching
 * two-way property, so menu choices flow out to bindings and drive the next round of callbacks.
 * The operator menu is independent of Tables and is built once per instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConditionControl : Control {

        public static readonly DependencyProperty AllowChangeOperatorTypeProperty;
        public static readonly DependencyProperty AllowChangeMasterTableProperty;
        public static readonly DependencyProperty TablesProperty;
        public static readonly DependencyProperty LeftTableProperty;
        public static readonly DependencyProperty LeftColumnProperty;
        public static readonly DependencyProperty RightTableProperty;
        public static readonly DependencyProperty RightColumnProperty;
        public static readonly DependencyProperty OperatorTypeProperty;
        public static readonly DependencyProperty LeftTableMenuItemsProperty;
        /// <summary>
        /// The menu properties are registered read-only. Only code holding these keys can set them,
        /// which is why their setters below are private and filled solely by this class.
        /// </summary>
        static readonly DependencyPropertyKey LeftTableMenuItemsPropertyKey;
        public static readonly DependencyProperty LeftColumnMenuItemsProperty;
        static readonly DependencyPropertyKey LeftColumnMenuItemsPropertyKey;
        public static readonly DependencyProperty RightTableMenuItemsProperty;
        static readonly DependencyPropertyKey RightTableMenuItemsPropertyKey;
        public static readonly DependencyProperty RightColumnMenuItemsProperty;
        static readonly DependencyPropertyKey RightColumnMenuItemsPropertyKey;
        public static readonly DependencyProperty OperatorTypeMenuItemsProperty;
        static readonly DependencyPropertyKey OperatorTypeMenuItemsPropertyKey;


        /// <summary>
        /// Only Tables, LeftTable and RightTable get change callbacks. Setting a column or the
        /// operator never rebuilds a menu. All menu properties start as null until a callback or
        /// the constructor fills them.
        /// </summary>
        static ConditionControl() {
            DependencyPropertyRegistrator<ConditionControl>.New()
                .Register(d => d.AllowChangeOperatorType, out AllowChangeOperatorTypeProperty, true)
                .Register(d => d.AllowChangeMasterTable, out AllowChangeMasterTableProperty, false)
                .Register(d => d.Tables, out TablesProperty, (IDictionary<AliasedItem, IEnumerable<AliasedItem>>)null,
                    d => d.OnTablesChanged())
                .Register(d => d.LeftTable, out LeftTableProperty, (AliasedItem)null,
                    d => d.OnLeftTableChanged(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .Register(d => d.LeftColumn, out LeftColumnProperty, (AliasedItem)null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .Register(d => d.RightTable, out RightTableProperty, (AliasedItem)null,
                    d => d.OnRightTableChanged(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .Register(d => d.RightColumn, out RightColumnProperty, (AliasedItem)null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                .Register(d => d.OperatorType, out OperatorTypeProperty, BinaryOperatorType.Equal,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)

                .RegisterReadOnly(d => d.LeftTableMenuItems, out LeftTableMenuItemsPropertyKey,
                    out LeftTableMenuItemsProperty, (IEnumerable<ConditionMenuItem<AliasedItem>>)null)
                .RegisterReadOnly(d => d.LeftColumnMenuItems, out LeftColumnMenuItemsPropertyKey,
                    out LeftColumnMenuItemsProperty, (IEnumerable<ConditionMenuItem<AliasedItem>>)null)
                .RegisterReadOnly(d => d.RightTableMenuItems, out RightTableMenuItemsPropertyKey,
                    out RightTableMenuItemsProperty, (IEnumerable<ConditionMenuItem<AliasedItem>>)null)
                .RegisterReadOnly(d => d.RightColumnMenuItems, out RightColumnMenuItemsPropertyKey,
                    out RightColumnMenuItemsProperty, (IEnumerable<ConditionMenuItem<AliasedItem>>)null)
                .RegisterReadOnly(d => d.OperatorTypeMenuItems, out OperatorTypeMenuItemsPropertyKey,
                    out OperatorTypeMenuItemsProperty, (IEnumerable<ConditionMenuItem<BinaryOperatorType>>)null)
                .OverrideDefaultStyleKey();
        }

        /// <summary>
        /// The operator menu needs no table data, so it is filled here. The table and column menus
        /// stay null until Tables is assigned.
        /// </summary>
        public ConditionControl() {
            InitializeOperatorTypeMenuItems();
        }


        /// <summary>
        /// Neither AllowChangeOperatorType nor AllowChangeMasterTable is read by code in this
        /// class. Only the defaults are fixed here: true for the operator flag and false for the
        /// master table flag.
        /// </summary>
        public bool AllowChangeOperatorType {
            get { return (bool)GetValue(AllowChangeOperatorTypeProperty); }
            set { SetValue(AllowChangeOperatorTypeProperty, value); }
        }

        public bool AllowChangeMasterTable {
            get { return (bool)GetValue(AllowChangeMasterTableProperty); }
            set { SetValue(AllowChangeMasterTableProperty, value); }
        }

        public IDictionary<AliasedItem, IEnumerable<AliasedItem>> Tables {
            get { return (IDictionary<AliasedItem, IEnumerable<AliasedItem>>)GetValue(TablesProperty); }
            set { SetValue(TablesProperty, value); }
        }

        /// <summary>
        /// A null dictionary returns early and leaves any earlier menus in place. Otherwise both
        /// table menus list every key, including a table already chosen on the other side.
        /// Exclusion only happens once a table change callback runs. Column menus and current
        /// selections are left untouched.
        /// </summary>
        void OnTablesChanged() {
            if(Tables == null) return;
            // The identity dictionary, key mapped to itself, selects the AliasedItem overload of
            // the helper, so captions come from each table's ItemDisplayName.
            LeftTableMenuItems =
                ConditionControlHelper.GetContextMenuItems(Tables.Keys.ToDictionary(x => x, x => x), x => LeftTable = x);
                RightTableMenuItems =
                    ConditionControlHelper.GetContextMenuItems(Tables.Keys.ToDictionary(x => x, x => x), x => RightTable = x);
        }

        public AliasedItem LeftTable {
            get { return (AliasedItem)GetValue(LeftTableProperty); }
            set { SetValue(LeftTableProperty, value); }
        }

        /// <summary>
        /// Returns without change when the table is cleared or is not a key of Tables, so the left
        /// column menu keeps its previous items. LeftColumn itself is never reset here, even when
        /// the new table lacks it.
        /// </summary>
        void OnLeftTableChanged() {
            if(Tables == null || LeftTable == null || !Tables.ContainsKey(LeftTable)) return;
            // ToDictionary throws if the column sequence for this table contains the same item
            // twice.
            LeftColumnMenuItems =
                ConditionControlHelper.GetContextMenuItems(Tables[LeftTable].ToDictionary(x => x, x => x),
                    x => LeftColumn = x);
            // Example: with tables A, B and C, choosing A on the left yields A's columns in the
            // left column menu and only B and C in the right table menu.
            RightTableMenuItems =
                ConditionControlHelper.GetContextMenuItems(
                    Tables.Keys.Where(x => x != LeftTable).ToDictionary(x => x, x => x), x => RightTable = x);
        }

        public AliasedItem LeftColumn {
            get { return (AliasedItem)GetValue(LeftColumnProperty); }
            set { SetValue(LeftColumnProperty, value); }
        }

        public AliasedItem RightTable {
            get { return (AliasedItem)GetValue(RightTableProperty); }
            set { SetValue(RightTableProperty, value); }
        }

        /// <summary>
        /// Mirror of OnLeftTableChanged for the right side. Each callback replaces the opposite
        /// table menu wholesale. Example with A, B and C: choose A on the left, then B on the
        /// right. The right table menu, built on the first choice, holds B and C, and the left
        /// table menu now holds A and C.
        /// </summary>
        void OnRightTableChanged() {
            if(Tables == null || RightTable == null || !Tables.ContainsKey(RightTable)) return;
            RightColumnMenuItems =
                ConditionControlHelper.GetContextMenuItems(Tables[RightTable].ToDictionary(x => x, x => x),
                    x => RightColumn = x);
            LeftTableMenuItems =
                ConditionControlHelper.GetContextMenuItems(
                    Tables.Keys.Where(x => x != RightTable).ToDictionary(x => x, x => x), x => LeftTable = x);
        }

        public AliasedItem RightColumn {
            get { return (AliasedItem)GetValue(RightColumnProperty); }
            set { SetValue(RightColumnProperty, value); }
        }

        public BinaryOperatorType OperatorType {
            get { return (BinaryOperatorType)GetValue(OperatorTypeProperty); }
            set { SetValue(OperatorTypeProperty, value); }
        }

        /// <summary>
        /// The helper returns deferred Select projections. Each enumeration of these properties,
        /// such as by a menu in the template, creates fresh ConditionMenuItem and command objects.
        /// </summary>
        public IEnumerable<ConditionMenuItem<AliasedItem>> LeftTableMenuItems {
            get { return (IEnumerable<ConditionMenuItem<AliasedItem>>)GetValue(LeftTableMenuItemsProperty); }
            private set { SetValue(LeftTableMenuItemsPropertyKey, value); }
        }

        public IEnumerable<ConditionMenuItem<AliasedItem>> LeftColumnMenuItems {
            get { return (IEnumerable<ConditionMenuItem<AliasedItem>>)GetValue(LeftColumnMenuItemsProperty); }
            private set { SetValue(LeftColumnMenuItemsPropertyKey, value); }
        }

        public IEnumerable<ConditionMenuItem<AliasedItem>> RightTableMenuItems {
            get { return (IEnumerable<ConditionMenuItem<AliasedItem>>)GetValue(RightTableMenuItemsProperty); }
            private set { SetValue(RightTableMenuItemsPropertyKey, value); }
        }

        public IEnumerable<ConditionMenuItem<AliasedItem>> RightColumnMenuItems {
            get { return (IEnumerable<ConditionMenuItem<AliasedItem>>)GetValue(RightColumnMenuItemsProperty); }
            private set { SetValue(RightColumnMenuItemsPropertyKey, value); }
        }

        public IEnumerable<ConditionMenuItem<BinaryOperatorType>> OperatorTypeMenuItems {
            get {
                return (IEnumerable<ConditionMenuItem<BinaryOperatorType>>)GetValue(OperatorTypeMenuItemsProperty);
            }
            private set { SetValue(OperatorTypeMenuItemsPropertyKey, value); }
        }

        /// <summary>
        /// Six comparison operators, each paired with its localized caption. The captions are read
        /// from the localizer when each control is constructed.
        /// </summary>
        void InitializeOperatorTypeMenuItems() {
            var types = new Dictionary<BinaryOperatorType, string> {
                {BinaryOperatorType.Equal, DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorEqualOperator)},
                {
                    BinaryOperatorType.NotEqual,
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorNotEqualOperator)
                },
                {
                    BinaryOperatorType.Greater,
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorGreaterOperator)
                },
                {
                    BinaryOperatorType.GreaterOrEqual,
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorGreaterOrEqualOperator)
                },
                {BinaryOperatorType.Less, DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorLessOperator)},
                {
                    BinaryOperatorType.LessOrEqual,
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.JoinEditorLessOrEqualOperator)
                }
            };


            // The string-caption overload is used here. Picking an item sets OperatorType, which
            // has no change callback, so no other menu reacts.
            OperatorTypeMenuItems =
                ConditionControlHelper.GetContextMenuItems(types, x => OperatorType = x);
        }
    }
}
