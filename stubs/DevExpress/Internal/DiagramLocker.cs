// Stand-in for the DevExpress class DevExpress.Internal.DiagramLocker.
using System;
using DevExpress.Xpf.Bars;

namespace DevExpress.Internal {
	public class DiagramLocker {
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
		public void DoIfNotLocked(Action action) {
			if(!IsLocked)
				action();
		}
	}
}
