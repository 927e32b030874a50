// Stand-in for System.Drawing.FontFamily (System.Drawing.Common): a font family by name.
namespace System.Drawing
{
    public sealed class FontFamily
    {
        public FontFamily(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
