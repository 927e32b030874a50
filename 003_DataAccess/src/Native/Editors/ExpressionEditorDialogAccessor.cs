/*
 * Ties the dialog-service accessor base to the expression editor's accessor interface, passing the
 * service-access callback straight through.
 */
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class ExpressionEditorDialogAccessor : ServiceAccessorBase<IDialogService>, IExpressionEditorDialogAccessor {
        public ExpressionEditorDialogAccessor(Action<Action<IDialogService>> accessServiceAction)
            : base(accessServiceAction) { }
    }
}
