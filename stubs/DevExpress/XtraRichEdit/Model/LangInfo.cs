// Stand-in for DevExpress.XtraRichEdit.Model (DevExpress.RichEdit.v18.2.Core): the languages of a text range.
using System.Globalization;

namespace DevExpress.XtraRichEdit.Model
{
    public struct LangInfo
    {
        public LangInfo(CultureInfo latin, CultureInfo bidi, CultureInfo eastAsia)
        {
            Latin = latin;
            Bidi = bidi;
            EastAsia = eastAsia;
        }

        public CultureInfo Latin { get; }

        public CultureInfo Bidi { get; }

        public CultureInfo EastAsia { get; }
    }
}
