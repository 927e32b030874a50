// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Services.IExceptionHandler.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard.Services {
	public interface IExceptionHandler {
		bool AnyExceptions { get; }
		void HandleException(Exception exception);
	}
}
