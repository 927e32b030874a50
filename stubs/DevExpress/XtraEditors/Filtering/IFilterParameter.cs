// Stand-in for the DevExpress interface DevExpress.XtraEditors.Filtering.IFilterParameter.
using System;

namespace DevExpress.XtraEditors.Filtering {
	public interface IFilterParameter {
		string Name { get; }
		Type Type { get; }
	}
}
