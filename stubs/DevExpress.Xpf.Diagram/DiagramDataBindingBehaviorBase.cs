// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramDataBindingBehaviorBase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public abstract class DiagramDataBindingBehaviorBase : Behavior<DiagramControl> {
		internal readonly DataBindingControllerBase controllerCore;
		readonly EventHandlerList events = new EventHandlerList();
		protected DiagramDataBindingBehaviorBase() {
			controllerCore = CreateController();
		}
		internal abstract DataBindingControllerBase CreateController();
		protected EventHandlerList Events { get { return events; } }
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DiagramDataBindingBehaviorBase), new PropertyMetadata(null, (d, e) => ((DiagramDataBindingBehaviorBase)d).Refresh()));
		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public void Refresh() {
			controllerCore.Refresh();
		}
		protected virtual Action<IDiagramControl, IEnumerable<IDiagramItem>> GetApplyLayoutMethod() {
			return (diagram, items) => { };
		}
		public event EventHandler<DiagramCustomLayoutItemsEventArgs> CustomLayoutItems;
		protected virtual void OnItemsGenerated(DiagramItemsGeneratedEventArgs e) {
			var layoutArgs = new DiagramCustomLayoutItemsEventArgs(e.Items);
			OnCustomLayoutItems(layoutArgs);
			if(!layoutArgs.Handled)
				GetApplyLayoutMethod()(AssociatedObject, e.Items);
		}
		protected virtual void OnCustomLayoutItems(DiagramCustomLayoutItemsEventArgs e) {
			CustomLayoutItems?.Invoke(this, e);
		}
		protected override void OnAttached() {
			base.OnAttached();
			controllerCore.Diagram = AssociatedObject;
			Refresh();
		}
		protected override void OnDetaching() {
			controllerCore.Diagram = null;
			base.OnDetaching();
		}
	}
}
