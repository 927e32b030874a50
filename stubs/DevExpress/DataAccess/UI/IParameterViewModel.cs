// Stand-in for the DevExpress interface DevExpress.DataAccess.UI.IParameterViewModel.
using System;
using DevExpress.Data;

namespace DevExpress.DataAccess.UI {
	public interface IParameterViewModel {
		string Name { get; set; }
		Type Type { get; set; }
		bool IsExpression { get; set; }
		object Value { get; set; }
	}
}
