/*
 * Adapts two typed delegates to IDragSource: each method casts the untyped data context to T and
 * passes it to the matching delegate.
 */
using System;
using System.Windows;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Framework
{
  public sealed class DragSource<T> : IDragSource
  {
    private readonly Func<T, DragDropEffects> getSupportedEffects;
    private readonly Func<T, object> getData;

    public DragSource(Func<T, DragDropEffects> getSupportedEffects, Func<T, object> getData)
    {
      Release.Validate<ArgumentNullException>(getSupportedEffects != null);
      Release.Validate<ArgumentNullException>(getData != null);

      this.getSupportedEffects = getSupportedEffects;
      this.getData = getData;
    }

    public DragDropEffects GetDragEffects(object dataContext)
    {
      // A context that is not a T fails at this cast with InvalidCastException.
      return getSupportedEffects((T)dataContext);
    }

    public object GetData(object dataContext)
    {
      return getData((T)dataContext);
    }
  }
}
