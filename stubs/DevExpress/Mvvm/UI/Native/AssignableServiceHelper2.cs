// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Native.AssignableServiceHelper2.
using System;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm.UI.Native {
	public static class AssignableServiceHelper2<TOwner, TService> where TOwner : FrameworkElement where TService : class {
		public static void DoServiceAction(TOwner owner, DataTemplate template, Action<TService> action) {
			var service = template.LoadFromTemplate<TService>();
			if(service == null)
				return;
			var attachable = service as DevExpress.Mvvm.UI.Interactivity.AttachableObjectBase;
			if(attachable != null)
				attachable.Attach(owner);
			action(service);
			if(attachable != null)
				attachable.Detach();
		}
	}
}
