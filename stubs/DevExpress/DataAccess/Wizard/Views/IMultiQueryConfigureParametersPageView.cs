// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Views.IMultiQueryConfigureParametersPageView.
using System;
using System.Collections.Generic;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Views {
	public interface IMultiQueryConfigureParametersPageView {
		string SelectedQueryName { get; }
		IEnumerable<DevExpress.DataAccess.Native.IQueryParameter> GetParameters();
		void Initialize(IEnumerable<DevExpress.DataAccess.Native.IQueryParameter> parameters, Dictionary<string, bool> queriesToDisplay, Func<DevExpress.DataAccess.Wizard.PreviewData> getPreviewDataFunc, bool fixedParameters, bool legacyExpressionEditor);
	}
}
