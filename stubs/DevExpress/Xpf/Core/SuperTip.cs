// Stand-in for the DevExpress class DevExpress.Xpf.Core.SuperTip.
using System.Collections.Generic;

namespace DevExpress.Xpf.Core {
	public class SuperTip {
		public SuperTip() {
			Items = new List<SuperTipItemBase>();
		}
		public IList<SuperTipItemBase> Items { get; private set; }
	}

	public abstract class SuperTipItemBase {
		public object Content { get; set; }
	}

	public class SuperTipItem : SuperTipItemBase {
	}

	public class SuperTipHeaderItem : SuperTipItemBase {
	}
}
