// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a section of a document with its page settings, headers and footers.
using System.Collections.Generic;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum HeaderFooterType
    {
        Primary,
        First,
        Odd,
        Even
    }

    public class Section
    {
        private readonly Dictionary<HeaderFooterType, SubDocument> headers = new Dictionary<HeaderFooterType, SubDocument>();
        private readonly Dictionary<HeaderFooterType, SubDocument> footers = new Dictionary<HeaderFooterType, SubDocument>();

        public SectionPage Page { get; } = new SectionPage();

        public SectionMargins Margins { get; } = new SectionMargins();

        public bool DifferentFirstPage { get; set; }

        public SubDocument BeginUpdateHeader(HeaderFooterType type)
        {
            return Get(headers, type);
        }

        /// <summary>
        /// Does nothing here, since edits go straight into the returned part; in DevExpress this
        /// call ends the header edit.
        /// </summary>
        public void EndUpdateHeader(SubDocument document)
        {
        }

        public SubDocument BeginUpdateFooter(HeaderFooterType type)
        {
            return Get(footers, type);
        }

        public void EndUpdateFooter(SubDocument document)
        {
        }

        private static SubDocument Get(Dictionary<HeaderFooterType, SubDocument> parts, HeaderFooterType type)
        {
            SubDocument part;
            if (!parts.TryGetValue(type, out part))
                parts[type] = part = new SubDocument();
            return part;
        }
    }
}
