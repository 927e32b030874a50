// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): the fields of a document; a field made from a range takes that text as its code and starts with an empty result.
using System.Collections.ObjectModel;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class FieldCollection : Collection<Field>
    {
        private readonly SubDocument document;

        internal FieldCollection(SubDocument document)
        {
            this.document = document;
        }

        public Field Create(DocumentRange range)
        {
            var field = new Field(range.Start.ToInt(), range.Length, 0);
            Add(field);
            return field;
        }

        // Moves the fields behind a change; a change inside a field's result grows or shrinks the result.
        internal void Shift(int position, int delta)
        {
            foreach (var field in this)
            {
                if (position <= field.CodeStart)
                    field.CodeStart += delta;
                else if (position >= field.CodeStart + field.CodeLength && position <= field.CodeStart + field.CodeLength + field.ResultLength)
                    field.ResultLength = System.Math.Max(0, field.ResultLength + delta);
            }
        }
    }
}
