using System.Windows;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>
  /// Ziel eines Ziehvorgangs: welche Effekte es für die gezogenen Daten erlaubt und was beim Ablegen geschieht.
  /// </summary>
  public interface IDropTarget
  {
    /// <summary>
    /// Returning DragDropEffects.None signals that this target refuses the given data.
    /// </summary>
    DragDropEffects GetDropEffects(IDataObject dataObject);

    void Drop(IDataObject dataObject);
  }
}
