// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a document part held as plain text; RTF going in is read as text, RTF coming out is plain paragraphs. No layout.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Office;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class SubDocument
    {
        internal readonly StringBuilder Content = new StringBuilder();

        public SubDocument()
        {
            Fields = new FieldCollection(this);
        }

        public DocumentRange Range
        {
            get { return new DocumentRange(0, Content.Length); }
        }

        public FieldCollection Fields { get; }

        public string RtfText
        {
            get { return RtfConverter.ToRtf(Content.ToString()); }
            set
            {
                Content.Clear();
                Content.Append(RtfConverter.ToText(value));
                Fields.Clear();
            }
        }

        public string Text
        {
            get { return Content.ToString(); }
        }

        public DocumentPosition CreatePosition(int position)
        {
            return new DocumentPosition(position);
        }

        public DocumentRange CreateRange(int start, int length)
        {
            return new DocumentRange(start, length);
        }

        public DocumentRange CreateRange(DocumentPosition start, int length)
        {
            return new DocumentRange(start.ToInt(), length);
        }

        public string GetText(DocumentRange range)
        {
            return Content.ToString(range.Start.ToInt(), range.Length);
        }

        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            var start = position.ToInt();
            Content.Insert(start, text);
            Fields.Shift(start, text.Length);
            return new DocumentRange(start, text.Length);
        }

        public DocumentRange AppendText(string text)
        {
            return InsertText(Range.End, text);
        }

        public DocumentRange InsertRtfText(DocumentPosition position, string rtfText)
        {
            return InsertText(position, RtfConverter.ToText(rtfText));
        }

        public DocumentRange AppendRtfText(string rtfText)
        {
            return AppendText(RtfConverter.ToText(rtfText));
        }

        public DocumentRange AppendRtfText(string rtfText, InsertOptions insertOptions)
        {
            // insertOptions is ignored.
            return AppendRtfText(rtfText);
        }

        // The stand-in's document holds plain text: the HTML is inserted without its tags.
        public DocumentRange InsertHtmlText(DocumentPosition position, string htmlText)
        {
            return InsertText(position, System.Text.RegularExpressions.Regex.Replace(htmlText ?? string.Empty, "<[^>]*>", string.Empty));
        }

        /// <summary>
        /// No picture is stored: the text is unchanged and the returned range is empty, whereas
        /// DevExpress inserts an inline picture.
        /// </summary>
        public DocumentRange InsertPicture(DocumentPosition position, Image image)
        {
            return new DocumentRange(position.ToInt(), 0);
        }

        public void Delete(DocumentRange range)
        {
            Content.Remove(range.Start.ToInt(), range.Length);
            Fields.Shift(range.Start.ToInt(), -range.Length);
        }

        public DocumentRange Replace(DocumentRange range, string text)
        {
            Delete(range);
            return InsertText(range.Start, text);
        }

        public DocumentRange[] FindAll(string text, SearchOptions options)
        {
            // SearchOptions.WholeWord is ignored here; only CaseSensitive changes the search.
            return FindAll(new Regex(Regex.Escape(text), (options & SearchOptions.CaseSensitive) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        public DocumentRange[] FindAll(Regex regex)
        {
            return regex.Matches(Content.ToString()).Cast<Match>().Select(m => new DocumentRange(m.Index, m.Length)).ToArray();
        }

        public int ReplaceAll(string text, string replaceWith, SearchOptions options)
        {
            var ranges = FindAll(text, options);
            foreach (var range in ranges.Reverse())
                Replace(range, replaceWith);
            return ranges.Length;
        }

        /// <summary>
        /// Changes made to the returned properties are never applied to the text.
        /// </summary>
        public CharacterProperties BeginUpdateCharacters(DocumentRange range)
        {
            return new CharacterProperties();
        }

        public void EndUpdateCharacters(CharacterProperties properties)
        {
        }
    }

    public enum SearchOptions
    {
        None = 0,
        CaseSensitive = 1,
        WholeWord = 2
    }
}
