// Stand-in for the DevExpress interface DevExpress.Mvvm.UI.IEventArgsConverter.
using System;

namespace DevExpress.Mvvm.UI {
	public interface IEventArgsConverter {
		object Convert(object sender, object args);
	}
}
