// Stand-in for the DevExpress class DevExpress.Utils.IoC.IntegrityContainer.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.IoC {
	public class IntegrityContainer {
		readonly Dictionary<Type, Type> registrations = new Dictionary<Type, Type>();
		readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		public void RegisterType(Type serviceType, Type implementationType) {
			registrations[serviceType] = implementationType;
		}
		public void RegisterInstance(Type serviceType, object instance) {
			instances[serviceType] = instance;
		}
		public object Resolve(Type type) {
			object instance;
			if(instances.TryGetValue(type, out instance))
				return instance;
			Type implementation;
			return Activator.CreateInstance(registrations.TryGetValue(type, out implementation) ? implementation : type);
		}
	}
}
