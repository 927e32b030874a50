// Stand-in for System.Drawing.Printing.PaperKind (System.Drawing.Common): the paper sizes the program uses.
namespace System.Drawing.Printing
{
    public enum PaperKind
    {
        Custom = 0,
        Letter = 1,
        Legal = 5,
        A3 = 8,
        A4 = 9,
        A5 = 11
    }
}
