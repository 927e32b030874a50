// Stand-in for the DevExpress delegate DevExpress.DataAccess.Native.Sql.GetItemsListDelegate.
using System.Collections.Generic;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Sql {
	public delegate IEnumerable<string> GetItemsListDelegate(CancellationToken token);
}
