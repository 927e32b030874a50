/*
 * Builds the localized OK and Cancel commands for a dialog and attaches optional callbacks that
 * receive CancelEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.DataAccess.Native.Wizard;
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.DataSourceWizard.Native;

namespace DevExpress.Xpf.DataAccess.Native {
    public class OkCancelCommandManager : IOkCancelCommandManager {
        /// <summary>
        /// A command without a callback keeps the Command that GenerateFromMessageButton gave it.
        /// Single requires exactly one OK entry and one Cancel entry and throws otherwise.
        /// </summary>
        public IEnumerable<UICommand> GenerateCommands(Action<CancelEventArgs> okCallback, Action<CancelEventArgs> cancelCallback = null) {
            var result = UICommand.GenerateFromMessageButton(MessageButton.OKCancel, new DataAccessMessageButtonLocalizer());
            if(okCallback != null) {
                var okCommand = result.Single(x => Equals(x.Id, MessageResult.OK));
                okCommand.Command = new DelegateCommand<CancelEventArgs>(okCallback);
            }
            if(cancelCallback != null) {
                var cancelCommand = result.Single(x => Equals(x.Id, MessageResult.Cancel));
                cancelCommand.Command = new DelegateCommand<CancelEventArgs>(cancelCallback);
            }
            return result;
        }
    }
}
