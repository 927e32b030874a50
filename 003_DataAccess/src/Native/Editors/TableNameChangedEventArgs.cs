/*
 * Event data that carries only the table's previous name. The new name is not part of it.
 */
using System;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class TableNameChangedEventArgs : EventArgs {
        public string OldName { get; set; }

        public TableNameChangedEventArgs(string oldName) {
            OldName = oldName;
        }
    }
}
