// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Services.IParameterService.
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard.Services {
	public interface IParameterService {
		string AddParameterString { get; }
		bool CanCreateParameters { get; }
		string CreateParameterString { get; }
		IEnumerable<DevExpress.Data.IParameter> Parameters { get; }
		void AddParameter(DevExpress.Data.IParameter parameter);
		DevExpress.Data.IParameter CreateParameter(Type type);
	}
}
