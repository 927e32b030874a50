/*
 * Adapts a typed effects query and a typed drop action to IDropTarget by pulling data of type T
 * out of the dragged IDataObject by its type key.
 */
using System;
using System.Windows;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Framework
{
  public sealed class DropTarget<T> : IDropTarget
  {
    private readonly Func<T, DragDropEffects> getSupportedEffects;
    private readonly Action<T> drop;

    public DropTarget(Func<T, DragDropEffects> getSupportedEffects, Action<T> drop)
    {
      Release.Validate<ArgumentNullException>(getSupportedEffects != null);
      Release.Validate<ArgumentNullException>(drop != null);

      this.getSupportedEffects = getSupportedEffects;
      this.drop = drop;
    }

    public DragDropEffects GetDropEffects(IDataObject dataObject)
    {
      // With no T data present, None is returned and the delegate is not called.
      return dataObject.GetDataPresent(typeof(T)) ? getSupportedEffects((T)dataObject.GetData(typeof(T))) : DragDropEffects.None;
    }

    public void Drop(IDataObject dataObject)
    {
      drop((T)dataObject.GetData(typeof(T)));
    }
  }
}
