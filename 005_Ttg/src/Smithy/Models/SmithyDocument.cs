/*
 * Root of a Smithy layout: one detail section plus page margins. SmithyService copies the margins
 * into the report, where units are tenths of a millimetre.
 */
namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithyDocument : SmithyEntity
    {
        public SmithySection Detail { get; set; }
        public int LeftMargin { get; set; }
        public int TopMargin { get; set; }
        public int RightMargin { get; set; }
        public int BottomMargin { get; set; }
    }
}
