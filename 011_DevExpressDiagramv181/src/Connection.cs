/*
 * Holds one link as a from/to pair of objects, optionally with its data item; all values are set
 * only by the constructors.
 */
using DevExpress.Utils;

namespace DevExpress.Xpf.Diagram {
	public class Connection : ImmutableObject {
		public Connection(object from, object to) {
			From = from;
			To = to;
		}
		public Connection(object dataItem, object from, object to) : this(from, to) {
			DataItem = dataItem;
		}
		public object DataItem { get; private set; }
		public object From { get; private set; }
		public object To { get; private set; }
	}
}
