// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Interactivity.AttachableObjectBase.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DevExpress.Mvvm.UI.Interactivity {
	public abstract class AttachableObjectBase : Animatable {
		public DependencyObject AssociatedObject { get; private set; }
		protected virtual Type AssociatedType { get { return typeof(DependencyObject); } }
		public bool IsAttached { get { return AssociatedObject != null; } }
		/// <summary>
		/// AssociatedType is not checked here, unlike DevExpress, which rejects an object of
		/// another type.
		/// </summary>
		public void Attach(DependencyObject obj) {
			if(obj == AssociatedObject)
				return;
			AssociatedObject = obj;
			OnAttached();
		}
		public void Detach() {
			OnDetaching();
			AssociatedObject = null;
		}
		protected virtual void OnAttached() {
		}
		protected virtual void OnDetaching() {
		}
		protected override Freezable CreateInstanceCore() {
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}
}
