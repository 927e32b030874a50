// Stand-in for the DevExpress class DevExpress.Diagram.Core.Subscription.
using System;

namespace DevExpress.Diagram.Core {
	public sealed class Subscription : IDisposable {
		Action unsubscribe;
		public Subscription(Action unsubscribe) {
			this.unsubscribe = unsubscribe;
		}
		public void Dispose() {
			unsubscribe?.Invoke();
			unsubscribe = null;
		}
	}
}
