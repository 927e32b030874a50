// Stand-in for the DevExpress class DevExpress.Xpf.Bars.InsertAction.
using System;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public class InsertAction : FrameworkContentElement, IControllerAction {
		public object Element { get; set; }
		public string ContainerName { get; set; }
		public int Index { get; set; }
		/// <summary>
		/// Only a BarItem going into a RibbonPageGroup found by FindName is handled, unlike
		/// DevExpress; Index 9 with 3 items appends.
		/// </summary>
		public void Execute(DependencyObject context) {
			var container = (context as FrameworkElement)?.FindName(ContainerName) as DevExpress.Xpf.Ribbon.RibbonPageGroup;
			if(container != null && Element is BarItem)
				container.Items.Insert(Math.Min(Index, container.Items.Count), (BarItem)Element);
		}
	}
}
