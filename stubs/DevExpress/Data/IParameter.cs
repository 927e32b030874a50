// Stand-in for the DevExpress interface DevExpress.Data.IParameter.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Data {
	public interface IParameter {
		string Name { get; set; }
		Type Type { get; set; }
		object Value { get; set; }
	}
}
