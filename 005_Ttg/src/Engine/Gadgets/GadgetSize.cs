namespace Jalbebex.Ttg.Engine.Gadgets
{
    /// <summary>
    /// Die Größe eines Gadgets in Zellen.
    /// </summary>
    public static class GadgetSize
    {
        public const int Small = 1;
        public const int Big = 2;
    }
}
