/*
 * Wraps a text module as a dynamic model by passing it to the base constructor.
 */
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels {
  public sealed class TextModuleData : DynamicModel {
    public TextModuleData(TextModule textModule) : base(textModule) {}
  }
}
