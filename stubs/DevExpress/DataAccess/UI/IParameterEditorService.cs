// Stand-in for the DevExpress interface DevExpress.DataAccess.UI.IParameterEditorService.
using System;
using System.Collections.Generic;
using DevExpress.Data;

namespace DevExpress.DataAccess.UI {
	public interface IParameterEditorService {
		string GetDisplayNameByParameterType(string contextName, Type type);
		Dictionary<Type, string> GetParameterTypes(string contextName);
	}
}
