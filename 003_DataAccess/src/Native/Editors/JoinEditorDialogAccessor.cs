/*
 * Ties the dialog-service accessor base to the join editor's accessor interface, passing the
 * service-access callback through.
 */
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class JoinEditorDialogAccessor : ServiceAccessorBase<IDialogService>, IJoinEditorDialogAccessor {
        public JoinEditorDialogAccessor(Action<Action<IDialogService>> accessServiceAction)
            : base(accessServiceAction) { }
    }
}
