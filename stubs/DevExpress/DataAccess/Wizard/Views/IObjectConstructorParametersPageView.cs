// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Views.IObjectConstructorParametersPageView.
using System.Collections.Generic;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Views {
	public interface IObjectConstructorParametersPageView {
		IEnumerable<IParameter> GetParameters();
		void Initialize(IEnumerable<IParameter> parameters);
	}
}
