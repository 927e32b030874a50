// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.FiltersView.
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Filtering;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class FiltersView {
		public FiltersView(IFilterPresenter presenter, DevExpress.Xpf.Editors.Filtering.PropertyInfoCollection additionalProperties) {
			Presenter = presenter;
			AdditionalProperties = additionalProperties;
			ExistingParameters = new List<IParameter>();
		}
		public IFilterPresenter Presenter { get; private set; }
		public DevExpress.Xpf.Editors.Filtering.PropertyInfoCollection AdditionalProperties { get; private set; }
		public List<IParameter> ExistingParameters { get; private set; }
		public string FilterString { get; set; }
	}
}
