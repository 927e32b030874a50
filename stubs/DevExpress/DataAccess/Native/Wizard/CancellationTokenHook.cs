// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Wizard.CancellationTokenHook.
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Wizard {
	public class CancellationTokenHook {
		readonly CancellationTokenSource source = new CancellationTokenSource();
		public CancellationToken Token { get { return source.Token; } }
		public void Cancel() {
			source.Cancel();
		}
	}
}
