// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Filtering.IFilterPresenter.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Filtering {
	public interface IFilterPresenter {
		DevExpress.Data.IParameter CreateParameter(string name, Type type);
	}
}
