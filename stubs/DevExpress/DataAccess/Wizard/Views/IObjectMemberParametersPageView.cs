// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Views.IObjectMemberParametersPageView.
using System.Collections.Generic;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Views {
	public interface IObjectMemberParametersPageView {
		IEnumerable<IParameter> GetParameters();
		void Initialize(IEnumerable<IParameter> parameters);
	}
}
