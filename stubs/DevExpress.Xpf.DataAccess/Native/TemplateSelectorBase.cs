// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.TemplateSelectorBase.
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
	public abstract class TemplateSelectorBase : DataTemplateSelector {
		public DataTemplate ButtonEditTemplate { get; set; }
		public DataTemplate TextEditTemplate { get; set; }
		public DataTemplate CheckEditTemplate { get; set; }
		public DataTemplate DateEditTemplate { get; set; }
		public DataTemplate SpinEditTemplate { get; set; }
		public DataTemplate GuidEditTemplate { get; set; }
		protected DataTemplate GetDataTemplate(Type type) {
			if(type == typeof(bool))
				return CheckEditTemplate;
			if(type == typeof(DateTime))
				return DateEditTemplate;
			if(type == typeof(Guid))
				return GuidEditTemplate;
			if(type != null && (type.IsPrimitive || type == typeof(decimal)) && type != typeof(char))
				return SpinEditTemplate;
			return TextEditTemplate;
		}
	}
}
