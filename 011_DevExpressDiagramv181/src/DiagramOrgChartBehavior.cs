/*
 * Binds a diagram to hierarchical data as an org chart, with dependency properties that tell an
 * OrgChartController how to find children or parents and how to lay items out. Changing
 * ChildrenPath, ChildrenSelector or ParentMember refreshes the binding. LayoutKind and
 * ExpandSubordinatesButtonMode changes go straight to the controller. Connectors get Connection
 * objects as data context. Layout uses the base method unless any of the four frozen layout
 * properties has been set, in which case a tree layout built from them is used.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Diagram.Core.Layout;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.Diagram {
	[DiagramOrgChartControllerCustomBindingProperties]
	public class DiagramOrgChartBehavior : DiagramDataBindingBehaviorBase, IOrgChartBehavior {
		/// <summary>
		/// PageMargin through LayoutDirection are assigned through the registrator's out parameters
		/// at the end of the static constructor; the other fields are registered directly.
		/// </summary>
		public static readonly DependencyProperty PageMarginProperty;
		public static readonly DependencyProperty HorizontalSpacingProperty;
		public static readonly DependencyProperty VerticalSpacingProperty;
		public static readonly DependencyProperty LayoutDirectionProperty;
		public static readonly DependencyProperty ChildrenPathProperty;
		public static readonly DependencyProperty ChildrenSelectorProperty;
		public static readonly DependencyProperty ParentMemberProperty;
		public static readonly DependencyProperty LayoutKindProperty;
		public static readonly DependencyProperty GenerationDepthProperty;
		public static readonly DependencyProperty ExpansionDepthProperty;
		public static readonly DependencyProperty ExpandSubordinatesButtonModeProperty;
		public static readonly DependencyProperty ParentMemberEmptyValueProperty;
		#region Freeze Layout
		/// <summary>
		/// These four are hidden from designers and IntelliSense and only take effect once
		/// explicitly set, as checked in GetApplyLayoutMethod.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public double PageMargin {
			get { return (double)GetValue(PageMarginProperty); }
			set { SetValue(PageMarginProperty, value); }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public double HorizontalSpacing {
			get { return (double)GetValue(HorizontalSpacingProperty); }
			set { SetValue(HorizontalSpacingProperty, value); }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public double VerticalSpacing {
			get { return (double)GetValue(VerticalSpacingProperty); }
			set { SetValue(VerticalSpacingProperty, value); }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Direction LayoutDirection {
			get { return (Direction)GetValue(LayoutDirectionProperty); }
			set { SetValue(LayoutDirectionProperty, value); }
		}
		#endregion
		static DiagramOrgChartBehavior() {
			// ChildrenPath, ChildrenSelector and ParentMember all rebuild the chart through
			// Refresh when they change.
			ChildrenPathProperty =
				DependencyProperty.Register("ChildrenPath", typeof(string), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(null, (d, e) => ((DiagramOrgChartBehavior)d).Refresh()));
			ChildrenSelectorProperty =
				DependencyProperty.Register("ChildrenSelector", typeof(IChildrenSelector), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(null, (d, e) => ((DiagramOrgChartBehavior)d).Refresh()));
			ParentMemberProperty =
				DependencyProperty.Register("ParentMember", typeof(string), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(null, (d, e) => ((DiagramOrgChartBehavior)d).Refresh()));
			// LayoutKind does not refresh the data; it only reapplies the controller's automatic
			// layout, starting from ReportingChart.
			LayoutKindProperty =
				DependencyProperty.Register("LayoutKind", typeof(DiagramLayoutKind), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(DiagramLayoutKind.ReportingChart, (d, e) => ((DiagramOrgChartBehavior)d).controller.ApplyAutoLayout()));
			// GenerationDepth and ExpansionDepth default to -1 and have no change callback, so
			// setting them triggers nothing here.
			GenerationDepthProperty =
				DependencyProperty.Register("GenerationDepth", typeof(int), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(-1));
			ExpansionDepthProperty =
				DependencyProperty.Register("ExpansionDepth", typeof(int), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(-1));
			ExpandSubordinatesButtonModeProperty =
				DependencyProperty.Register("ExpandSubordinatesButtonMode", typeof(ExpandSubordinatesButtonMode), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata(ExpandSubordinatesButtonMode.ExpandAndCollapse, (d, e) => ((DiagramOrgChartBehavior)d).controller.OnExpandSubordinatesButtonModeChanged()));
			// The cast picks the callback overload of PropertyMetadata, since a bare null would be
			// ambiguous; the default value is therefore null and there is no callback.
			ParentMemberEmptyValueProperty = DependencyProperty.Register("ParentMemberEmptyValue", typeof(object), typeof(DiagramOrgChartBehavior),
				new PropertyMetadata((PropertyChangedCallback)null));
			// Defaults: margin 0, both spacings 40, top-to-bottom direction.
			DependencyPropertyRegistrator<DiagramOrgChartBehavior>.New()
				.Register(x => x.PageMargin, out PageMarginProperty, 0.0)
				.Register(x => x.HorizontalSpacing, out HorizontalSpacingProperty, 40.0)
				.Register(x => x.VerticalSpacing, out VerticalSpacingProperty, 40.0)
				.Register(x => x.LayoutDirection, out LayoutDirectionProperty, Direction.TopToBottom)
				;
		}
		/// <summary>
		/// Chooses between the base layout and a tree layout built from the four frozen properties.
		/// </summary>
		protected override Action<IDiagramControl, IEnumerable<IDiagramItem>> GetApplyLayoutMethod() {
			var freezeProperties = new DependencyProperty[] { PageMarginProperty, HorizontalSpacingProperty, VerticalSpacingProperty, LayoutDirectionProperty};
			// A property counts as set when its value comes from any source other than the
			// default, such as a local value, style or binding. For example, setting only
			// HorizontalSpacing to 60 gives a tree layout with 60 horizontal and 40 vertical
			// spacing, top to bottom, margin 0.
			if(freezeProperties.Any(x => DependencyPropertyHelper.GetValueSource(this, x).BaseValueSource != BaseValueSource.Default))
				return (diagram, items) => {
					// The lambda reads the properties when it runs, not when it is created, so
					// later changes to them are picked up.
					var settings = new TreeLayoutSettings(HorizontalSpacing, VerticalSpacing, LayoutDirection.ToLayoutDirection(), true, Alignment.Center);
					diagram.ApplyTreeLayoutCore(settings, SplitToConnectedComponentsMode.Split, new ThicknessInfo(PageMargin), null);
				};
			return base.GetApplyLayoutMethod();
		}
		/// <summary>
		/// The cast holds because CreateController returns an OrgChartController.
		/// </summary>
		OrgChartController controller { get { return (OrgChartController)controllerCore; } }
		public DiagramOrgChartBehavior() {
		}
		internal override DataBindingControllerBase CreateController() {
			return new OrgChartController(this);
		}
		/// <summary>
		/// Connectors built from the hierarchy get a Connection with no DataItem.
		/// </summary>
		object IOrgChartBehavior.CreateConnectorDataContext(object from, object to) {
			return new Connection(from, to);
		}
		[DiagramCategory(DiagramCategory.Data), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorChildrenPath")]
		public string ChildrenPath {
			get { return (string)GetValue(ChildrenPathProperty); }
			set { SetValue(ChildrenPathProperty, value); }
		}
		[Browsable(false), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorChildrenSelector")]
		public IChildrenSelector ChildrenSelector {
			get { return (IChildrenSelector)GetValue(ChildrenSelectorProperty); }
			set { SetValue(ChildrenSelectorProperty, value); }
		}
		/// <summary>
		/// The converter supplies the choices offered for ParentMember in a designer.
		/// </summary>
		[DiagramCategory(DiagramCategory.Data), TypeConverter(typeof(OrgChartBehaviorDataMemberConverter)), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorParentMember")]
		public string ParentMember {
			get { return (string)GetValue(ParentMemberProperty); }
			set { SetValue(ParentMemberProperty, value); }
		}
		[DiagramCategory(DiagramCategory.Layout), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorLayoutKind")]
		public DiagramLayoutKind LayoutKind {
			get { return (DiagramLayoutKind)GetValue(LayoutKindProperty); }
			set { SetValue(LayoutKindProperty, value); }
		}
		[DiagramCategory(DiagramCategory.Data), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorGenerationDepth")]
		public int GenerationDepth {
			get { return (int)GetValue(GenerationDepthProperty); }
			set { SetValue(GenerationDepthProperty, value); }
		}
		[DiagramCategory(DiagramCategory.Data), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorExpansionDepth")]
		public int ExpansionDepth {
			get { return (int)GetValue(ExpansionDepthProperty); }
			set { SetValue(ExpansionDepthProperty, value); }
		}
		[DiagramCategory(DiagramCategory.Data), DevExpressXpfDiagramLocalizedDescription("DiagramOrgChartBehaviorExpandSubordinatesButtonMode")]
		public ExpandSubordinatesButtonMode ExpandSubordinatesButtonMode {
			get { return (ExpandSubordinatesButtonMode)GetValue(ExpandSubordinatesButtonModeProperty); }
			set { SetValue(ExpandSubordinatesButtonModeProperty, value); }
		}
		/// <summary>
		/// Has no change callback, so a new value only takes effect at the next refresh triggered
		/// by another property.
		/// </summary>
		[DiagramCategory(DiagramCategory.Data)]
		public object ParentMemberEmptyValue {
			get { return GetValue(ParentMemberEmptyValueProperty); }
			set { SetValue(ParentMemberEmptyValueProperty, value); }
		}
		private static void FixPropertyValues() {
		}
	}
}
