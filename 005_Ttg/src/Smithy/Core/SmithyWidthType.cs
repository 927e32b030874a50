namespace Jalbebex.Ttg.Smithy.Core
{
    /// <summary>
    /// Wie die Breite einer Zelle bestimmt wird.
    /// </summary>
    public enum SmithyWidthType
    {
        Auto,
        AutoRotated,
        Ratio,
        Fixed,
        Shared
    }
}
