// Stand-in for the DevExpress class DevExpress.Xpf.Core.Locker.
using System;

namespace DevExpress.Xpf.Core {
	public class Locker {
		int lockCount;
		public bool IsLocked { get { return lockCount > 0; } }
		public void DoLockedAction(Action action) {
			lockCount++;
			try {
				action();
			} finally {
				lockCount--;
			}
		}
		public void DoLockedActionIfNotLocked(Action action) {
			if(!IsLocked)
				DoLockedAction(action);
		}
	}
}
