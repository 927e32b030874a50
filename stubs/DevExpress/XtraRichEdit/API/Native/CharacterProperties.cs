// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): character settings of a range; they are kept, not applied.
using System.Drawing;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class CharacterProperties
    {
        public string FontName { get; set; }

        public float? FontSize { get; set; }

        public bool? Bold { get; set; }

        public bool? Italic { get; set; }

        public Color? ForeColor { get; set; }

        public LangInfo? Language { get; set; }
    }
}
