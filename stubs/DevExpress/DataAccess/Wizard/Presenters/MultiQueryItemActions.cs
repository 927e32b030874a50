// Stand-in for the DevExpress enum DevExpress.DataAccess.Wizard.Presenters.MultiQueryItemActions.
using System;
using System.Windows.Media.Imaging;

namespace DevExpress.DataAccess.Wizard.Presenters {
	[Flags]
	public enum MultiQueryItemActions {
		None = 0,
		ManageQuery = 1,
		ManageQueryCollection = 2
	}

	public class MultiQueryItem {
		public MultiQueryItem(string name, MultiQueryItemActions actions) {
			Name = name;
			Actions = actions;
		}
		public string Name { get; private set; }
		public MultiQueryItemActions Actions { get; private set; }
	}
}
