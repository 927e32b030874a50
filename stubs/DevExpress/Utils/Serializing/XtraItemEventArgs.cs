// Stand-in for the DevExpress class DevExpress.Utils.Serializing.XtraItemEventArgs.
using System;

namespace DevExpress.Utils.Serializing {
	public class XtraItemEventArgs : EventArgs {
		public XtraItemEventArgs(object rootObject, object owner, XtraPropertyInfo item) {
			RootObject = rootObject;
			Owner = owner;
			Item = item;
		}
		public object RootObject { get; private set; }
		public object Owner { get; private set; }
		public XtraPropertyInfo Item { get; private set; }
	}

	public class XtraSetItemIndexEventArgs : XtraItemEventArgs {
		public XtraSetItemIndexEventArgs(object rootObject, object owner, XtraPropertyInfo item, int newIndex) : base(rootObject, owner, item) {
			NewIndex = newIndex;
		}
		public int NewIndex { get; private set; }
	}
}
