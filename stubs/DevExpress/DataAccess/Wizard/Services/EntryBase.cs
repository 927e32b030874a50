// Stand-in for the DevExpress class DevExpress.DataAccess.Wizard.Services.EntryBase.
using System;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Services {
	public abstract class EntryBase {
		protected EntryBase(Type serviceType) {
			ServiceType = serviceType;
		}
		public Type ServiceType { get; private set; }
		public abstract object GetService();
	}
}
