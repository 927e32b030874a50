/*
 * A vertical gap; Value is added to the layout offset, and null counts as zero.
 */
namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithySpace : SmithyEntity
    {
        public int? Value { get; set; }
    }
}
