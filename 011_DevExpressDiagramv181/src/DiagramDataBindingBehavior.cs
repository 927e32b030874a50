/*
 * Exposes the connector settings of diagram data binding as WPF dependency properties and relays
 * connector events between the binding controller and subscribers. Changing a connector member
 * name or the layout kind calls Refresh. Replacing the connectors source instead notifies the
 * DataBindingController that CreateController builds. Through IDataBindingBehavior, each connector
 * event wraps the core connector as a platform connector and lets handlers replace the data item.
 * The possibly replaced item is then handed back through the ref parameter. Handlers live in the
 * inherited Events list, keyed by static objects.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace DevExpress.Xpf.Diagram {
	[DiagramDataBindingControllerCustomBindingProperties]
	public class DiagramDataBindingBehavior : DiagramDataBindingBehaviorBase, IDataBindingBehavior {
		/// <summary>
		/// Each member-name property defaults to null and calls Refresh on every change.
		/// </summary>
		public static readonly DependencyProperty ConnectorKeyMemberProperty = DependencyProperty.Register("ConnectorKeyMember", typeof(string), typeof(DiagramDataBindingBehavior),
			new PropertyMetadata(null, (d, e) => { ((DiagramDataBindingBehavior)d).Refresh(); }));
		public static readonly DependencyProperty ConnectorFromMemberProperty = DependencyProperty.Register("ConnectorFromMember", typeof(string), typeof(DiagramDataBindingBehavior),
			new PropertyMetadata(null, (d, e) => { ((DiagramDataBindingBehavior)d).Refresh(); }));
		public static readonly DependencyProperty ConnectorToMemberProperty = DependencyProperty.Register("ConnectorToMember", typeof(string), typeof(DiagramDataBindingBehavior),
			new PropertyMetadata(null, (d, e) => { ((DiagramDataBindingBehavior)d).Refresh(); }));
		/// <summary>
		/// Unlike the member-name properties, a new connectors source goes straight to the
		/// controller's OnConnectorsSourceChanged rather than through Refresh.
		/// </summary>
		public static readonly DependencyProperty ConnectorsSourceProperty = DependencyProperty.Register("ConnectorsSource", typeof(IEnumerable), typeof(DiagramDataBindingBehavior),
			new PropertyMetadata(null, (d, e) => { ((DiagramDataBindingBehavior)d).controller.OnConnectorsSourceChanged(); }));
		/// <summary>
		/// Defaults to DiagramLayoutKind.None; changing it also calls Refresh.
		/// </summary>
		public static readonly DependencyProperty LayoutKindProperty = DependencyProperty.Register("LayoutKind", typeof(DiagramLayoutKind), typeof(DiagramDataBindingBehavior),
			new PropertyMetadata(DiagramLayoutKind.None, (d, e) => { ((DiagramDataBindingBehavior)d).Refresh(); }));
		/// <summary>
		/// Key under which DiagramConnectorAdding handlers are stored in Events; only its identity
		/// matters.
		/// </summary>
		static readonly object DiagramConnectorAddingEvent = new object();
		/// <summary>
		/// Casts the controller held by the base class; the cast holds because CreateController
		/// returns a DataBindingController.
		/// </summary>
		DataBindingController controller { get { return (DataBindingController)controllerCore; } }
		public DiagramDataBindingBehavior() : base() { }
		/// <summary>
		/// Builds the controller bound to this behavior, which the controller property later casts
		/// back from controllerCore.
		/// </summary>
		internal override DataBindingControllerBase CreateController() {
			return new DataBindingController(this);
		}
		[DiagramCategory(DiagramCategory.Data)]
		public string ConnectorKeyMember {
			get { return (string)GetValue(ConnectorKeyMemberProperty); }
			set { SetValue(ConnectorKeyMemberProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramDataBindingBehaviorConnectorFromMember"), DiagramCategory(DiagramCategory.Data)]
		public string ConnectorFromMember {
			get { return (string)GetValue(ConnectorFromMemberProperty); }
			set { SetValue(ConnectorFromMemberProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramDataBindingBehaviorConnectorToMember"), DiagramCategory(DiagramCategory.Data)]
		public string ConnectorToMember {
			get { return (string)GetValue(ConnectorToMemberProperty); }
			set { SetValue(ConnectorToMemberProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramDataBindingBehaviorConnectorsSource"), DiagramCategory(DiagramCategory.Data)]
		public IEnumerable ConnectorsSource {
			get { return (IEnumerable)GetValue(ConnectorsSourceProperty); }
			set { SetValue(ConnectorsSourceProperty, value); }
		}
		[DevExpressXpfDiagramLocalizedDescription("DiagramDataBindingBehaviorLayoutKind"), DiagramCategory(DiagramCategory.Behavior)]
		public DiagramLayoutKind LayoutKind {
			get { return (DiagramLayoutKind)GetValue(LayoutKindProperty); }
			set { SetValue(LayoutKindProperty, value); }
		}
		static void FixPropertyValues() {
		}
		#region ConnectorAdding
		public event EventHandler<DiagramDiagramConnectorAddingEventArgs> DiagramConnectorAdding {
			add { Events.AddHandler(DiagramConnectorAddingEvent, value); }
			remove { Events.RemoveHandler(DiagramConnectorAddingEvent, value); }
		}
		protected virtual void OnDiagramConnectorAdding(DiagramDiagramConnectorAddingEventArgs e) {
			// The combined delegate for this key is null when nobody has subscribed, so nothing is
			// raised.
			var handler = (EventHandler<DiagramDiagramConnectorAddingEventArgs>)Events[DiagramConnectorAddingEvent];
			if(handler != null)
				handler(this, e);
		}
		/// <summary>
		/// Handlers may swap the data item or set Cancel. For example, a handler that sets Cancel =
		/// true makes this return CancelEventResult.Cancel, and whatever DataItem holds afterwards
		/// is written back to the caller's variable.
		/// </summary>
		CancelEventResult IDataBindingBehavior.RaiseDiagramConnectorAdding(IDiagramConnector connector, ref object dataItem) {
			var e = new DiagramDiagramConnectorAddingEventArgs(connector.ToPlatformConnector(), dataItem);
			OnDiagramConnectorAdding(e);
			dataItem = e.DataItem;
			return e.Cancel ? CancelEventResult.Cancel : CancelEventResult.Continue;
		}
		#endregion
		#region ConnectorAdded
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public event EventHandler<DiagramDiagramConnectorAddedEventArgs> DiagramConnectorAdded {
			// Uses the same Events list, with DiagramConnectorAddedEvent as its own key.
			add { Events.AddHandler(DiagramConnectorAddedEvent, value); }
			remove { Events.RemoveHandler(DiagramConnectorAddedEvent, value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		protected virtual void OnDiagramConnectorAdded(DiagramDiagramConnectorAddedEventArgs e) {
			var handler = (EventHandler<DiagramDiagramConnectorAddedEventArgs>)Events[DiagramConnectorAddedEvent];
			if(handler != null)
				handler(this, e);
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		static readonly object DiagramConnectorAddedEvent = new object();
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		void IDataBindingBehavior.RaiseDiagramConnectorAdded(IDiagramConnector connector, ref object dataItem) {
			var e = new DiagramDiagramConnectorAddedEventArgs(connector.ToPlatformConnector(), dataItem);
			OnDiagramConnectorAdded(e);
			dataItem = e.DataItem;
		}
		#endregion
	}
}
