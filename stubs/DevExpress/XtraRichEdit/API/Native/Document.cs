// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): the main part of a document with its sections, caret and selection.
using System.Collections.Generic;
using DevExpress.Office;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class Document : SubDocument
    {
        /// <summary>
        /// Public here, while DevExpress exposes Document only as an interface that you get from a
        /// control or server, never by construction.
        /// </summary>
        public Document()
        {
            Sections = new List<Section> { new Section() };
        }

        public List<Section> Sections { get; }

        public List<Table> Tables { get; } = new List<Table>();

        public ShapeCollection Shapes { get; } = new ShapeCollection();

        public DocumentPosition CaretPosition { get; set; } = new DocumentPosition(0);

        public DocumentRange Selection { get; set; } = new DocumentRange(0, 0);

        public CharacterProperties DefaultCharacterProperties { get; } = new CharacterProperties();

        public DocumentUnit Unit { get; set; }

        public Section AppendSection()
        {
            var section = new Section();
            Sections.Add(section);
            return section;
        }

        public void SelectAll()
        {
            Selection = Range;
        }
    }
}
