/*
 * Wraps a school class as a dynamic model by passing it to the base constructor.
 */
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels {
  public sealed class SchoolClassData : DynamicModel {
    public SchoolClassData(SchoolClass schoolClass) : base(schoolClass) {}
  }
}
