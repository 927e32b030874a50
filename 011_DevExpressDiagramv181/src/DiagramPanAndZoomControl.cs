/*
 * Hosts a pan-and-zoom presenter from its template and keeps it pointed at the DiagramControl held
 * in the Diagram property. Changing Diagram forwards the new control to the current presenter.
 * Reapplying the template first detaches the old presenter by passing null, then hands the current
 * Diagram to the new part.
 */
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
namespace DevExpress.Xpf.Diagram {
	[TemplatePart(Name = PART_DiagramPresenter, Type = typeof(PanAndZoomDiagramPresenter))]
	public class DiagramPanAndZoomControl : Control<DiagramPanAndZoomControl> {
		const string PART_DiagramPresenter = "PART_DiagramPresenter";
		PanAndZoomDiagramPresenter diagramPresenter;
		public static readonly DependencyProperty DiagramProperty;
		static DiagramPanAndZoomControl() {
			DependencyPropertyRegistrator<DiagramPanAndZoomControl>.New()
				.Register(x => x.Diagram, out DiagramProperty, (DiagramControl)null,
					(d, oldValue, newValue) => d.OnDiagramControlChanged(oldValue, newValue), null);
		}
		public void OnDiagramControlChanged(DiagramControl oldValue, DiagramControl newValue) {
			diagramPresenter.Do(p => p.UpdateDiagram(newValue));
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			UpdateTemplateParts();
		}
		void UpdateTemplateParts() {
			diagramPresenter.Do(p => p.UpdateDiagram(null));
			// The direct cast throws if the template supplies a part of another type under this
			// name.
			diagramPresenter = (PanAndZoomDiagramPresenter)this.GetTemplateChild(PART_DiagramPresenter);
			diagramPresenter.Do(p => p.UpdateDiagram(Diagram));
		}
		public DiagramControl Diagram {
			get { return (DiagramControl)GetValue(DiagramProperty); }
			set { SetValue(DiagramProperty, value); }
		}
	}
}
