/*
 * Hosts the print preview of a DiagramControl. UpdateDocument paginates the diagram with the
 * current page size and margins, hands the paginator to the viewer as its source, and lays the
 * pages out in as many columns as the first row holds. PreviewZoomMode selects single-page,
 * two-page or best-fit layouts, and any other zoom or a resize falls back to Zoom. Page settings
 * come from the diagram through PrintPreviewHelper or from a page setup dialog. Two lockers keep
 * the control's own zoom and best-fit changes from re-entering their change handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Internal;
using DevExpress.Mvvm;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Mvvm.UI.Native;
using DocumentViewer = DevExpress.Xpf.DocumentViewer;
using System.Windows.Automation.Peers;
using System.Windows.Forms;

namespace DevExpress.Xpf.Diagram.Native {
	public class PrintPreviewControl : DocumentViewerControl {
		public static readonly DependencyProperty DiagramProperty;
		public static readonly DependencyProperty PreviewZoomModeProperty;
		static readonly DependencyProperty PagesProperty;
		/// <summary>
		/// Zoom steps as factors, where 1.0 is actual size; BehaviorProvider returns this same list
		/// as the viewer's default zoom levels.
		/// </summary>
		public static List<double> PredefinedZoomValues = new List<double> { 0.05, 0.1, 0.25, 0.5, 0.75, 1.0, 1.25, 1.5, 2, 4, 6, 8, 10 };
		public ICommand PrintCommand { get; private set; }
		public ICommand QuickPrintCommand { get; private set; }
		public ICommand PageSetupCommand { get; private set; }
		public ICommand ClosePreviewCommand { get; private set; }
		new protected internal DocumentPresenterControl DocumentPresenter {
			get { return base.DocumentPresenter; }
		}
		public new BehaviorProvider ActualBehaviorProvider {
			get { return (BehaviorProvider)base.ActualBehaviorProvider; }
		}
		public DiagramControl Diagram {
			get { return (DiagramControl)GetValue(DiagramProperty); }
			set { SetValue(DiagramProperty, value); }
		}
		public PreviewZoomMode PreviewZoomMode {
			get { return (PreviewZoomMode)GetValue(PreviewZoomModeProperty); }
			set { SetValue(PreviewZoomModeProperty, value); }
		}
		ObservableCollection<PageWrapper> Pages {
			get { return (ObservableCollection<PageWrapper>)GetValue(PagesProperty); }
			set { SetValue(PagesProperty, value); }
		}
		static PrintPreviewControl() {
			DependencyPropertyRegistrator<PrintPreviewControl>.New()
				.Register<DiagramControl>(x => x.Diagram, out DiagramProperty, (DiagramControl)null, (d, e) => d.OnDiagramChanged(e))
				.Register<PreviewZoomMode>(x => x.PreviewZoomMode, out PreviewZoomModeProperty, PreviewZoomMode.Zoom, (d, e) => d.OnPreviewZoomModeChanged((PreviewZoomMode)e.NewValue))
				.Register<ObservableCollection<PageWrapper>>(x => x.Pages, out PagesProperty, null, (d, e) => d.OnDocumentPresenterPagesChanged(e)
			);
		}
		/// <summary>
		/// Held while SetBestFitMode sets PreviewZoomMode to BestFit, so OnPreviewZoomModeChanged
		/// does not rebuild the document in response.
		/// </summary>
		DiagramLocker bestFitLocker = new DiagramLocker();
		/// <summary>
		/// Held around the zoom, column and source changes the control makes itself, so
		/// PrintPreviewControl_ZoomChanged resets PreviewZoomMode to Zoom only for zoom changes
		/// made outside them.
		/// </summary>
		DiagramLocker zoomChangeLocker = new DiagramLocker();
		/// <summary>
		/// Set by OnApplyTemplate so the first UpdateDocument skips best fit;
		/// OnDocumentPresenterPagesChanged runs it once the presenter's Pages change, then clears
		/// the flag.
		/// </summary>
		bool delayBestFit;
		/// <summary>
		/// True after the page setup dialog changed the settings, false after they are coerced from
		/// the diagram again; passed to TryClosePreview when the window closes.
		/// </summary>
		bool isPageSettingsUpdatedByUser;
		/// <summary>
		/// Number of pages in the first row of the last pagination, used as the default column
		/// count and as the column count for best fit.
		/// </summary>
		int optimalColumnsCount;
		Size previewPageSize;
		ThicknessInfo previewPageMargin;
		PageSettings pageSettings;
		public PrintPreviewControl() {
			DefaultStyleKey = typeof(PrintPreviewControl);
			ZoomChanged += PrintPreviewControl_ZoomChanged;
			CreateCommands();
			previewPageSize = new Size();
			previewPageMargin = new ThicknessInfo();
			// Any resize drops a single-page, two-page or best-fit layout back to plain Zoom.
			SizeChanged += (d, e) => PreviewZoomMode = PreviewZoomMode.Zoom;
		}
		void CreateCommands() {
			PrintCommand = new DelegateCommand(() => MayBe.Do(Diagram, (x) => {
				// If the default printer name differs after printing, page parameters are coerced
				// from the diagram again and the dialog settings are dropped, so the next page
				// setup starts from the recomputed size and margins.
				var printer = new PrinterSettings().PrinterName;
				x.PrintDiagram(previewPageSize, previewPageMargin.ToPlatformThickness());
				if(new PrinterSettings().PrinterName != printer) {
					CoerceAndUpdateDocument();
					pageSettings = null;
				}
			}), () => Diagram != null);
			QuickPrintCommand = new DelegateCommand(() => MayBe.Do(Diagram, (x) => x.QuickPrintDiagram(previewPageSize, previewPageMargin.ToPlatformThickness())), () => Diagram != null);
			PageSetupCommand = new DelegateCommand(SetPageParameters, () => Diagram != null);
			ClosePreviewCommand = new DelegateCommand(() => Window.GetWindow(this).Close(), () => Window.GetWindow(this) != null);
		}
		void PrintPreviewControl_ZoomChanged(object sender, RoutedEventArgs e) {
			zoomChangeLocker.DoIfNotLocked(() => PreviewZoomMode = PreviewZoomMode.Zoom);
		}
		void SetPageParameters() {
			PageSetupDialog dialog = new PageSetupDialog {
				EnableMetric = true,
				PageSettings = pageSettings ?? PrintPreviewHelper.GetPageSettingForDialog(previewPageSize, previewPageMargin)
			};
			if(dialog.ShowDialog() == DialogResult.OK) {
				PrintPreviewHelper.SetParametersFromDialog(dialog.PageSettings, out previewPageSize, out previewPageMargin);
				pageSettings = dialog.PageSettings;
				UpdateDocument();
				isPageSettingsUpdatedByUser = true;
			}
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// With delayBestFit set, best fit waits until the presenter has its pages; the
			// window's Closing event is hooked here and unhooked in Window_Closing.
			delayBestFit = true;
			CoerceAndUpdateDocument();
			MayBe.Do(Window.GetWindow(this), x => x.Closing += Window_Closing);
		}
		protected override void AttachDocumentPresenterControl(DocumentPresenterControl documentPresenter) {
			base.AttachDocumentPresenterControl(documentPresenter);
			SetDocumentDisplayMode();
			// Mirrors the presenter's Pages into the private Pages property, so
			// OnDocumentPresenterPagesChanged runs whenever the presenter replaces its page
			// collection.
			BindingOperations.SetBinding(this, PagesProperty, new System.Windows.Data.Binding("Pages") {
				Source = documentPresenter,
				Mode = BindingMode.OneWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
		}
		protected override DocumentViewer.IDocument CreateDocument(object source) {
			return new DiagramDocumentViewModel((DiagramDocumentPaginator)source);
		}
		protected override DocumentViewer.BehaviorProvider CreateBehaviorProvider() {
			return new BehaviorProvider();
		}
		void OnDiagramChanged(DependencyPropertyChangedEventArgs e) {
			// Before the control is loaded, OnApplyTemplate builds the document instead.
			if(e.NewValue != null && IsLoaded) {
				CoerceAndUpdateDocument();
			}
		}
		void OnPreviewZoomModeChanged(PreviewZoomMode mode) {
			MayBe.Do(Diagram, (x) => {
				switch(mode) {
					case PreviewZoomMode.Zoom:
						break;
					case PreviewZoomMode.SinglePage:
						SetDocumentDisplayMode(1, ZoomMode.PageLevel);
						break;
					case PreviewZoomMode.TwoPages:
						SetDocumentDisplayMode(2, ZoomMode.PageLevel);
						break;
					case PreviewZoomMode.BestFit:
						// Rebuilds the document, which ends in SetBestFitMode, unless the value
						// was set by SetBestFitMode itself under bestFitLocker.
						bestFitLocker.DoIfNotLocked(() => UpdateDocument());
						break;
					default:
						break;
				}
			});
		}
		void SetBestFitMode() {
			MayBe.Do(Document, doc => {
				MayBe.Do(DocumentPresenter, presenter => {
					bestFitLocker.DoLockedAction(() => PreviewZoomMode = PreviewZoomMode.BestFit);
					SetDocumentDisplayMode(null, ZoomMode.PageLevel);
					var columnsToFit = optimalColumnsCount;
					var page = doc.Pages.ElementAt(0);
					// Rows are rounded up: 5 pages in 2 columns give 5 / 2 = 2 rows, and because 2
					// * 2 < 5 a third row is counted.
					var rowsToFit = doc.Pages.Count() / columnsToFit;
					var documentHeight = (page.PageSize.Height + page.Margin.Top + page.Margin.Bottom) * (rowsToFit * columnsToFit < doc.Pages.Count() ? rowsToFit + 1 : rowsToFit);
					var documentWidth = (page.PageSize.Width + page.Margin.Left + page.Margin.Right) * columnsToFit;
					// Example: a 1000 x 800 presenter with 200 x 300 pages, a margin of 10, 2
					// columns and 3 rows gives a 440 x 960 document. min(800 / 960, 1000 / 440) =
					// 0.833, times 0.95 minus 0.01 is about 0.78.
					var zoom = Math.Min(presenter.ActualHeight / documentHeight, presenter.ActualWidth / documentWidth) * fitToAllRatio - 0.01;
					zoomChangeLocker.DoLockedAction(() => {
						ZoomMode = ZoomMode.Custom;
						// The fitted zoom is never set below minBestFitZoomFactor, 0.1, however
						// many pages must fit.
						ZoomFactor = zoom > minBestFitZoomFactor ? zoom : minBestFitZoomFactor; ;
					});
				});
			});
		}
		const double fitToAllRatio = 0.95;
		const double minBestFitZoomFactor = 0.1;
		void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			Window window = (Window)sender;
			// The first callback cancels the close and refocuses the window; the second unhooks
			// this handler, drops the Pages binding and clears Diagram.
			PrintPreviewHelper.TryClosePreview(Diagram, previewPageSize, previewPageMargin, isPageSettingsUpdatedByUser,
				() => {
					e.Cancel = true;
					window.Focus();
				},
				() => {
					window.Closing -= Window_Closing;
					BindingOperations.ClearBinding(this, PagesProperty);
					Diagram = null;
				});
		}
		void OnDocumentPresenterPagesChanged(DependencyPropertyChangedEventArgs e) {
			// Only the first page change after OnApplyTemplate triggers best fit; later changes
			// are ignored.
			if(delayBestFit) {
				delayBestFit = false;
				SetBestFitMode();
				return;
			}
		}
		void CoerceAndUpdateDocument() {
			MayBe.Do(Diagram, (x) => {
				PrintPreviewHelper.CoercePageParametersIfNeeded(x, out previewPageSize, out previewPageMargin);
				UpdateDocument();
				isPageSettingsUpdatedByUser = false;
			});
		}
		void UpdateDocument() {
			if(Diagram == null) {
				return;
			}
			// The layout mode returns to Zoom, and SetBestFitMode below switches it to BestFit
			// unless best fit is delayed.
			PreviewZoomMode = PreviewZoomMode.Zoom;
			var paginator = new DiagramDocumentPaginator(Diagram, previewPageSize, previewPageMargin.ToPlatformThickness());
			// Groups pages by whether they share the first page's Y. The first group is the first
			// row, so its size is the column count: pages at Y 0, 0, 0, 500, 500 give 3.
			optimalColumnsCount = paginator.Pages.GroupBy(a => a.Y == paginator.Pages.ElementAt(0).Y).First().Count();
			SetDocumentDisplayMode(optimalColumnsCount);
			// CreateDocument expects exactly this paginator type as its source.
			zoomChangeLocker.DoLockedAction(() => DocumentSource = paginator);
			if (!delayBestFit) {
				SetBestFitMode();
			}
		}
		void SetDocumentDisplayMode(int? columnsCount = null, ZoomMode? mode = null) {
			MayBe.Do(DocumentPresenter, (x) => {
				zoomChangeLocker.DoLockedAction(() => {
					if (mode.HasValue) {
						ZoomMode = mode.Value;
					}
					// Without an explicit count, the column count of the last pagination is used;
					// ZoomMode is left unchanged when mode is null.
					DocumentPresenter.ColumnsCount = columnsCount ?? optimalColumnsCount;
				});
			});
		}
	}
}
