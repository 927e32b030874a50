// Stand-in for the DevExpress class DevExpress.DataAccess.Native.ParameterRenamedEventArgs.
using System;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native {
	public class ParameterRenamedEventArgs : EventArgs {
		public ParameterRenamedEventArgs(string queryName, string oldName, string newName) {
			QueryName = queryName;
			OldName = oldName;
			NewName = newName;
		}
		public string QueryName { get; private set; }
		public string OldName { get; private set; }
		public string NewName { get; private set; }
	}
}
