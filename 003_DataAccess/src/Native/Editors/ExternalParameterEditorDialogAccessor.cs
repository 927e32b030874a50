/*
 * Ties the dialog-service accessor base to the external parameter editor's accessor interface,
 * passing the service-access callback to the base unchanged.
 */
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class ExternalParameterEditorDialogAccessor : ServiceAccessorBase<IDialogService>, IExternalParameterEditorDialogAccessor {
        public ExternalParameterEditorDialogAccessor(Action<Action<IDialogService>> accessServiceAction)
            : base(accessServiceAction) { }
    }
}
