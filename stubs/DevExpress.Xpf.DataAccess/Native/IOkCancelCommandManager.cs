// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.IOkCancelCommandManager.
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
	public interface IOkCancelCommandManager {
		IEnumerable<UICommand> GenerateCommands(Action<System.ComponentModel.CancelEventArgs> okCallback, Action<System.ComponentModel.CancelEventArgs> cancelCallback = null);
	}
}
