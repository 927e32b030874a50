/*
 * Seven transfer application kinds, implicitly numbered 0 to 6 from Classic to Danis.
 */
namespace Jalbebex.Ttg.Data
{
    public enum TransferApplication
    {
        Classic,
        Tlh,
        Sibank,
        SibankXml, 
        WinSchool,
        Magellan,
        Danis
    }
}
