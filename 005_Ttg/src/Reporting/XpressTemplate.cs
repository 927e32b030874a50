/*
 * Wraps a DevExpress XtraReport behind the ITemplate interface: the constructor sets up an A4
 * report, and the other members load a layout into it, set its data source, build its document and
 * render it as pages, a thumbnail or a preview. Each output member builds the document through
 * Report.CreateDocument before using the report, so the pages and previews show the current layout
 * and data.
 */
namespace Jalbebex.Ttg.Reporting
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.Windows.Media.Imaging;
    using DevExpress.XtraReports.UI;
    using DevExpress.XtraPrinting;
    using Jalbebex.Ttg.Engine.UI;

    public abstract class XpressTemplate : ITemplate
    {
        protected XpressTemplate(Guid id)
        {
            Id = id;
            // Margins are in tenths of a millimetre because of ReportUnit, so 200, 100, 100, 150
            // gives a 20 mm left, 10 mm right, 10 mm top and 15 mm bottom margin.
            UnderlyingReport = new XtraReport {
                ReportUnit = ReportUnit.TenthsOfAMillimeter,
                PaperKind = PaperKind.A4,
                Margins = new Margins(200, 100, 100, 150),
                SnappingMode = SnappingMode.SnapLines
            };
        }

        /// <inheritdoc />
        public Guid Id { get; }

        /// <inheritdoc />
        public object DataSource {

            get { return UnderlyingReport.DataSource; }
            set { UnderlyingReport.DataSource = value; }
        }

        /// <inheritdoc />
        public XtraReport UnderlyingReport { get; }

        /// <inheritdoc />
        public BitmapSource ThumbnailPreview
        {
            get
            {
                // Each read exports the report again to an in-memory JPEG and decodes it.
                MemoryStream tempStream = new MemoryStream();

                UnderlyingReport.ExportToImage(
                    tempStream,
                    new ImageExportOptions(ImageFormat.Jpeg)
                );
                // Rewinds after the export so the decoder reads the image from its start.
                tempStream.Position = 0;

                JpegBitmapDecoder decoder = new JpegBitmapDecoder(
                    tempStream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default
                );

                // Only the first frame of the decoded JPEG is returned.
                return decoder.Frames[0];
            }
        }

        /// <inheritdoc />
        public void LoadFromStream(Stream stream, bool useXmlLayout = false)
        {
            // An empty stream returns early and keeps the current layout unchanged.
            if (stream.Length == 0L)
            {
                // Nothing to load. Stream is empty.
                return;
            }

            if (useXmlLayout)
            {
                UnderlyingReport.LoadLayoutFromXml(
                    stream,
                    false
                );
            }
            else
            {
                UnderlyingReport.LoadLayout(stream);
            }
        }

        /// <inheritdoc />
        public Page[] GetPages()
        {
            // The document is built first so that Pages holds the current output.
            Report.CreateDocument(UnderlyingReport);
            return UnderlyingReport.Pages.ToArray();
        }

        /// <inheritdoc />
        public void ShowPreview()
        {
            Report.CreateDocument(UnderlyingReport);
            PrintPreviewWindow.ShowPreview(UnderlyingReport);
        }

        /// <inheritdoc />
        public void ShowColumbusPreview(Action onPreviewClosed = null)
        {
            Report.CreateDocument(UnderlyingReport);
        }

        public void ShowTransitionPreview(Action onPreviewClosed = null)
        {
            Report.CreateDocument(UnderlyingReport);
            TransitionPreviewWindow.ShowDialog(UnderlyingReport, onPreviewClosed);
        }
    }
}
