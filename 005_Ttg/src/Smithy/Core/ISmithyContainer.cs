using System.Collections.ObjectModel;
using Jalbebex.Ttg.Smithy.Models;

namespace Jalbebex.Ttg.Smithy.Core
{
    /// <summary>
    /// Ein Element eines Smithy-Dokuments, das weitere Elemente enthält.
    /// </summary>
    public interface ISmithyContainer
    {
        Collection<SmithyEntity> Entities { get; }
    }
}
