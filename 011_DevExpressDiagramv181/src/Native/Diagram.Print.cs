/*
 * Splits a diagram into printed pages for WPF printing and serves each page as a drawn visual. The
 * constructor stores page size and margin, builds the page layout (DiagramPrintPages) and records
 * the diagram's print bounds at that moment. GetPage looks up a page rectangle, grows it by the
 * margin, shifts it into diagram coordinates and renders that area with an optional per-page
 * background template. Setting a different PageSize rebuilds the page layout, and IsPageCountValid
 * reports whether the diagram's print bounds still match the ones recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Diagram.Native;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DxPointD = DevExpress.Diagram.Core.PointD;
using DevExpress.Xpf.DocumentViewer;
namespace DevExpress.Xpf.Diagram.Native {
    internal class DiagramDocumentPaginator : DocumentPaginator, IDocumentPaginatorSource {
        readonly DiagramControl diagram;
        Size pageSize;
        /// <summary>
        /// Captured once in the constructor and never refreshed, so later diagram edits change
        /// IsPageCountValid but not the page offsets used by GetPage.
        /// </summary>
        readonly Rect LogicBounds;
        public IEnumerable<Rect> Pages { get { return PrintPages.Pages; } }
        public int TotalPageCount { get { return PrintPages.TotalPageCount; } }				
        int FromPage { get; set; }
        
        public Thickness PageMargin { get; private set; }
        DiagramPrintPages PrintPages { get; set; }

        public DiagramDocumentPaginator(DiagramControl diagram, Size printableArea) : this(diagram, printableArea, diagram.PageMargin) {
        }
        internal DiagramDocumentPaginator(DiagramControl diagram, Size pageSize, Thickness pageMargin) { 
            this.diagram = diagram;
            this.pageSize = pageSize;
            this.PageMargin = pageMargin;
            // Both the page layout and the recorded bounds are computed from the same margin, so
            // page rectangles and the origin they are offset by stay consistent.
            this.PrintPages = CreatePrintPages();
            this.LogicBounds = diagram.GetActualPrintBounds(PageMargin.ToCoreThickness());
        }
        DiagramPrintPages CreatePrintPages() {
            return new DiagramPrintPages(diagram, PageSize, PageMargin.ToCoreThickness(), 1d);
        }
        #region DocumentPaginator
        /// <summary>
        /// Becomes false as soon as the diagram's current print bounds differ from those recorded
        /// at construction, e.g. after an item is moved past the edge.
        /// </summary>
        public override bool IsPageCountValid { get { return LogicBounds.Equals(diagram.GetActualPrintBounds(PageMargin.ToCoreThickness())); } }
        public override int PageCount { get { return TotalPageCount; } }
        void OnPageSizeChanged() {
            PrintPages = CreatePrintPages();
        }
        public override Size PageSize {
            get { return pageSize; }
            set {
                // Assigning an equal size is ignored, so the page layout is rebuilt only on a real
                // change; a rebuild also drops any range set earlier through SetPageRange.
                if(!pageSize.Equals(value)) {
                    pageSize = value;
                    OnPageSizeChanged();
                }
            }
        }
        public override IDocumentPaginatorSource Source { get { return this; } }
        DocumentPaginator IDocumentPaginatorSource.DocumentPaginator { get { return this; } }
        public override DocumentPage GetPage(int pageNumber) {
            // FromPage is added to the requested zero-based index before the lookup.
            int actualPageNumber = FromPage + pageNumber;
            // Out-of-range indexes yield DocumentPage.Missing instead of throwing; with three
            // pages, indexes 3 and -1 both miss.
            if(Pages.Count() <= actualPageNumber || actualPageNumber < 0)
                return DocumentPage.Missing;
            ThicknessInfo margin = PageMargin.ToCoreThickness();

            // The page rectangle is enlarged by the margin, then moved by the recorded bounds'
            // origin plus the top-left margin so it addresses the matching area of the diagram.
            var diagramPageBounds = Pages.ElementAt(actualPageNumber).InflateRect(margin).OffsetRect(LogicBounds.Location.OffsetPoint(margin.GetOffset(Corner.TopLeft)));            
            Rect printBounds = diagram.GetBackgroundPrintBounds(PageMargin.ToCoreThickness());
            DataTemplateSelector templateSelector = diagram.PrintPageBackgroundTemplateSelector;
            DrawingVisual visual = diagram.CreateDrawingVisual(diagramPageBounds, DiagramDrawingContext.Print, printBounds, (dc, bounds) => {
                // A background is drawn only when a template or selector is set; a directly set
                // template wins over the selector.
                if (diagram.PrintPageBackgroundTemplate != null || templateSelector != null) {
                    // The page number handed to the template is one-based, so index 0 shows as
                    // page 1.
                    PageInfo info = new PageInfo(diagramPageBounds, PageMargin, actualPageNumber + 1);
                    ContentControl content = new ContentControl() { Content = info };
                    content.ContentTemplate = diagram.PrintPageBackgroundTemplate ?? templateSelector.SelectTemplate(info, content);
                    Border border = new Border() { Child = content };
                    // The border is not in a visual tree, so it is measured, arranged and laid out
                    // here to get a size and position before it is drawn.
                    border.Measure(diagramPageBounds.Size); border.Arrange(diagramPageBounds); border.UpdateLayout();
                    dc.DrawVisual(border); 
                }
            });
            // The content box is the page area moved to the origin, since the visual's coordinates
            // start at the page's top-left corner.
            Rect pageContent = diagramPageBounds.SetLocation(new Point());
            return new DocumentPage(visual, PageSize, new Rect(PageSize), pageContent);
        }
        #endregion
        /// <summary>
        /// Passed straight to the current page layout; because a PageSize change replaces that
        /// layout, call this after the final page size is set.
        /// </summary>
        public void SetPageRange(int pageFrom, int pageTo) {
            PrintPages.SetPrintRange(pageFrom, pageTo);
        }
    }
}
