/*
 * A view model for one join row, built through Create so the POCO proxy makes its virtual
 * properties raise change notifications and call the matching Changing and Changed hooks. When
 * either table changes, the old table's name is captured before the change. The side's event then
 * receives that name, and the column on the same side is cleared because it belonged to the
 * previous table. The dictionary passed to Create is kept and returned unchanged by Tables.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [POCOViewModel]
    public class JoinEditorItem {
        public static JoinEditorItem Create(IDictionary<AliasedItem, IEnumerable<AliasedItem>> tables) {
            return ViewModelSource.Create(() => new JoinEditorItem(tables));
        }

        string oldLeftTable;
        string oldRightTable;
        readonly IDictionary<AliasedItem, IEnumerable<AliasedItem>> tables;

        /// <summary>
        /// Protected so that instances come from Create; a plain new would skip the proxy, and no
        /// hook would fire.
        /// </summary>
        protected JoinEditorItem(IDictionary<AliasedItem, IEnumerable<AliasedItem>> tables) {
            this.tables = tables;
        }

        public virtual AliasedItem LeftTable { get; set; }

        protected void OnLeftTableChanging() {
            // With yields null when no table is set yet, so the first assignment reports a null
            // old name.
            oldLeftTable = LeftTable.With(x => x.ItemName);
        }

        protected void OnLeftTableChanged() {
            LeftTableChanged.Do(x => x(this, new TableNameChangedEventArgs(oldLeftTable)));
            LeftColumn = null;
        }

        public virtual AliasedItem LeftColumn { get; set; }

        public virtual AliasedItem RightTable { get; set; }

        protected void OnRightTableChanging() {
            oldRightTable = RightTable.With(x => x.ItemName);
        }

        protected void OnRightTableChanged() {
            RightTableChanged.Do(x => x(this, new TableNameChangedEventArgs(oldRightTable)));
            RightColumn = null;
        }

        public virtual AliasedItem RightColumn { get; set; }

        /// <summary>
        /// Not virtual, so the POCO proxy raises no change notification for it.
        /// </summary>
        public BinaryOperatorType OperatorType { get; set; }

        public virtual bool IsDeletable { get; set; }

        public event EventHandler<TableNameChangedEventArgs> LeftTableChanged;
        public event EventHandler<TableNameChangedEventArgs> RightTableChanged;

        public IDictionary<AliasedItem, IEnumerable<AliasedItem>> Tables {
            get { return tables; }
        }
    }
}
