// Stand-in for the DevExpress class DevExpress.Xpf.Bars.UpdateAction.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public class UpdateAction : FrameworkContentElement, IControllerAction {
		public string ElementName { get; set; }
		public DependencyProperty Property { get; set; }
		public string PropertyName { get; set; }
		public object Value { get; set; }
		public void Execute(DependencyObject context) {
			var element = (context as FrameworkElement)?.FindName(ElementName) as DependencyObject;
			if(element == null)
				return;
			if(Property != null)
				element.SetValue(Property, Value);
			else if(PropertyName != null)
				element.GetType().GetProperty(PropertyName)?.SetValue(element, Value);
		}
	}
}
