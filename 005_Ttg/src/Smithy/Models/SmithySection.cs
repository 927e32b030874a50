using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithySection : SmithyEntity, ISmithyContainer
    {
        public Collection<SmithyEntity> Entities { get; set; }
    }
}
