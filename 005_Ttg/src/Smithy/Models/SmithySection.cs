/*
 * Holds child entities; SmithyService lays them out in order and descends into nested containers.
 */
using System.Collections.ObjectModel;
using Jalbebex.Ttg.Smithy.Core;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithySection : SmithyEntity, ISmithyContainer
    {
        public Collection<SmithyEntity> Entities { get; set; }
    }
}
