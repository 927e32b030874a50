// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.MasterDetail.IMasterDetailView.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native.Sql.MasterDetail {
	public interface IMasterDetailView {
		event EventHandler Ok;
		void RefreshData();
		void ShowError(IEnumerable<Error> errors);
		bool ShowWarning(Warning warning);
	}
}
