// Stand-in for the DevExpress interface DevExpress.DataAccess.Sql.IQueryBuilderView.
using System;
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public interface IQueryBuilderView {
		event EventHandler Ok;
		void ShowError(string message);
		void Start();
		void Stop();
	}
}
