// Stand-in for the DevExpress class DevExpress.DataAccess.UI.EntityFramework.FilterInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.UI.EntityFramework {
	public class FilterInfo {
		public string FilterString { get; set; }
	}

	public class DBSetFilterViewModel {
		public DBSetFilterViewModel(string dbSetName) {
			DBSetName = dbSetName;
			Filter = new FilterInfo();
		}
		public string DBSetName { get; set; }
		public FilterInfo Filter { get; private set; }
		public void OnRenameParameter(string oldName, string newName) {
			if(!string.IsNullOrEmpty(Filter.FilterString))
				Filter.FilterString = Filter.FilterString.Replace("?" + oldName, "?" + newName);
		}
	}

	public class EFFiltersViewModel {
		public EFFiltersViewModel(IEnumerable<string> availableDBSets) {
			AvailableDBSets = availableDBSets.ToArray();
			Filters = new List<DBSetFilterViewModel>();
		}
		public IEnumerable<string> AvailableDBSets { get; private set; }
		public List<DBSetFilterViewModel> Filters { get; private set; }
		public void EditFilter(Func<DevExpress.DataAccess.Native.Filtering.IFilterView> createView, DBSetFilterViewModel filter) {
			var view = createView();
			view.FilterString = filter.Filter.FilterString;
			EventHandler ok = null;
			ok = (s, e) => {
				filter.Filter.FilterString = view.FilterString;
				view.Stop();
			};
			view.Ok += ok;
			view.Cancel += (s, e) => view.Stop();
			view.Start();
			view.Ok -= ok;
		}
	}
}
