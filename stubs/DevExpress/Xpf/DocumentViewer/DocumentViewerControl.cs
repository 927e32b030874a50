// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.DocumentViewerControl.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer {
	public class DocumentViewerControl : Control {
		public static readonly RoutedEvent ZoomChangedEvent = EventManager.RegisterRoutedEvent("ZoomChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DocumentViewerControl));
		public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register("DocumentSource", typeof(object), typeof(DocumentViewerControl), new PropertyMetadata(null, (d, e) => ((DocumentViewerControl)d).OnDocumentSourceChanged(e.NewValue)));
		public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(double), typeof(DocumentViewerControl), new PropertyMetadata(1d, (d, e) => ((DocumentViewerControl)d).RaiseEvent(new RoutedEventArgs(ZoomChangedEvent))));
		/// <summary>
		/// ZoomMode changes nothing in this stub; in DevExpress a mode such as FitToWidth
		/// recomputes ZoomFactor.
		/// </summary>
		public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register("ZoomMode", typeof(ZoomMode), typeof(DocumentViewerControl), new PropertyMetadata(ZoomMode.Custom));
		BehaviorProvider behaviorProvider;
		public event RoutedEventHandler ZoomChanged {
			add { AddHandler(ZoomChangedEvent, value); }
			remove { RemoveHandler(ZoomChangedEvent, value); }
		}
		public object DocumentSource { get { return GetValue(DocumentSourceProperty); } set { SetValue(DocumentSourceProperty, value); } }
		public double ZoomFactor { get { return (double)GetValue(ZoomFactorProperty); } set { SetValue(ZoomFactorProperty, value); } }
		public ZoomMode ZoomMode { get { return (ZoomMode)GetValue(ZoomModeProperty); } set { SetValue(ZoomModeProperty, value); } }
		public IDocument Document { get; private set; }
		public DocumentPresenterControl DocumentPresenter { get; private set; }
		public BehaviorProvider ActualBehaviorProvider { get { return behaviorProvider ?? (behaviorProvider = CreateBehaviorProvider()); } }
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			var presenter = GetTemplateChild("PART_DocumentPresenter") as DocumentPresenterControl;
			if(presenter != null)
				AttachDocumentPresenterControl(presenter);
		}
		protected virtual void AttachDocumentPresenterControl(DocumentPresenterControl documentPresenter) {
			DocumentPresenter = documentPresenter;
			documentPresenter.UpdatePages(Document);
		}
		protected virtual IDocument CreateDocument(object source) {
			return source as IDocument;
		}
		protected virtual BehaviorProvider CreateBehaviorProvider() {
			return new BehaviorProvider();
		}
		void OnDocumentSourceChanged(object source) {
			Document = source == null ? null : CreateDocument(source);
			if(DocumentPresenter != null)
				DocumentPresenter.UpdatePages(Document);
		}
	}
}
