// Stand-in for the DevExpress class DevExpress.Xpf.Core.Native.LayoutHelper.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Core.Native {
	public static class LayoutHelper {
		public static FrameworkElement FindElementByType(FrameworkElement container, Type type) {
			if(container == null)
				return null;
			if(type.IsInstanceOfType(container))
				return container;
			for(int i = 0; i < VisualTreeHelper.GetChildrenCount(container); i++) {
				var found = FindElementByType(VisualTreeHelper.GetChild(container, i) as FrameworkElement, type);
				if(found != null)
					return found;
			}
			return null;
		}
		public static T FindParentObject<T>(DependencyObject child) where T : DependencyObject {
			return FindLayoutOrVisualParentObject<T>(child, false);
		}
		public static T FindLayoutOrVisualParentObject<T>(DependencyObject child, bool useLogicalTree) where T : DependencyObject {
			for(var current = child; current != null; current = (useLogicalTree ? LogicalTreeHelper.GetParent(current) : null) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
				if(current is T)
					return (T)current;
			return null;
		}
	}
}
