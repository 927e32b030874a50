// Stand-in for DevExpress.Xpf.Grid.ConditionalFormatting (DevExpress.Xpf.Grid.v18.2): the look a format condition gives.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid.ConditionalFormatting
{
    public class Format
    {
        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public double FontSize { get; set; }

        public FontFamily FontFamily { get; set; }

        public TextDecorationCollection TextDecorations { get; set; }
    }
}
