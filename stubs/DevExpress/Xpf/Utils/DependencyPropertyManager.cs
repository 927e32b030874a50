// Stand-in for the DevExpress class DevExpress.Xpf.Utils.DependencyPropertyManager.
using System;
using System.Windows;

namespace DevExpress.Xpf.Utils {
	public static class DependencyPropertyManager {
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) {
			return DependencyProperty.Register(name, propertyType, ownerType, typeMetadata);
		}
	}
}
