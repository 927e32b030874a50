// Stand-in for the DevExpress interface DevExpress.Data.IBoundProperty.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Mvvm;

namespace DevExpress.Data {
	public interface IBoundProperty {
		List<IBoundProperty> Children { get; }
		string DisplayName { get; }
		bool HasChildren { get; }
		bool IsAggregate { get; }
		bool IsList { get; }
		string Name { get; }
		IBoundProperty Parent { get; }
		Type Type { get; }
	}
}
