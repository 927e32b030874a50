// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a field: its code and its result range.
namespace DevExpress.XtraRichEdit.API.Native
{
    /// <summary>
    /// An interface in DevExpress; here a class that stores the code start and both lengths.
    /// </summary>
    public class Field
    {
        internal Field(int codeStart, int codeLength, int resultLength)
        {
            CodeStart = codeStart;
            CodeLength = codeLength;
            ResultLength = resultLength;
        }

        internal int CodeStart { get; set; }

        internal int CodeLength { get; set; }

        internal int ResultLength { get; set; }

        public DocumentRange CodeRange
        {
            get { return new DocumentRange(CodeStart, CodeLength); }
        }

        public DocumentRange ResultRange
        {
            get { return new DocumentRange(CodeStart + CodeLength, ResultLength); }
        }

        public DocumentRange Range
        {
            get { return new DocumentRange(CodeStart, CodeLength + ResultLength); }
        }
    }
}
