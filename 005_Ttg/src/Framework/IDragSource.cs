using System.Windows;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>
  /// Quelle eines Ziehvorgangs: welche Effekte ein Objekt erlaubt und welche Daten es mitgibt.
  /// </summary>
  public interface IDragSource
  {
    /// <summary>
    /// Both members receive the same data context, so the effects and the payload should describe
    /// the same drag.
    /// </summary>
    DragDropEffects GetDragEffects(object dataContext);

    object GetData(object dataContext);
  }
}
