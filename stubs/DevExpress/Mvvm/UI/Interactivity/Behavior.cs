// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Interactivity.Behavior.
using System;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity {
	public abstract class Behavior : AttachableObjectBase {
	}

	public abstract class Behavior<T> : Behavior where T : DependencyObject {
		public new T AssociatedObject { get { return (T)base.AssociatedObject; } }
		protected override Type AssociatedType { get { return typeof(T); } }
	}
}
