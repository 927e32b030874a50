// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Native.ServiceTemplatePropertyRegistrator.
using System;
using System.Linq.Expressions;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm.UI.Native {
	public static class ServiceTemplatePropertyRegistrator {
		public static DependencyPropertyRegistrator<TOwner> RegisterServiceTemplateProperty<TOwner, TService>(this DependencyPropertyRegistrator<TOwner> registrator, Expression<Func<TOwner, DataTemplate>> property, out DependencyProperty propertyField, out Action<TOwner, Action<TService>> serviceAccessor) where TOwner : DependencyObject where TService : class {
			registrator.Register(property, out propertyField, null);
			var templateProperty = propertyField;
			serviceAccessor = (owner, action) => {
				var service = ((DataTemplate)owner.GetValue(templateProperty)).LoadFromTemplate<TService>();
				if(service == null)
					return;
				var attachable = service as DevExpress.Mvvm.UI.Interactivity.AttachableObjectBase;
				if(attachable != null)
					attachable.Attach(owner);
				action(service);
				if(attachable != null)
					attachable.Detach();
			};
			return registrator;
		}
	}
}
