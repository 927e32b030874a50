using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Stellt eine einfache Auflistung von Optionen bereit, wobei der Name einer Option zum Suchen verwendet wird.</summary>
  public sealed class OptionsCollection : KeyedCollection<string, Option>
  {
    /// <summary>Löst die Schlüsselsuche aus, wenn der Schlüssel in der Option eingebettet ist. Überschreibt die <see cref="KeyedCollection{TKey,TItem}.GetKeyForItem"/>-Methode.</summary>
    /// <param name="option">Das Element aus dem der Schlüsselsucher auszuwählen ist.</param>
    /// <returns>Der für das angegebene Element aufgelöste Schlüssel.</returns>
    protected override string GetKeyForItem(Option option)
    {
      // Keys come from Option.Key, which the Option constructor requires to be non-null. Adding a
      // second option with the same key throws ArgumentException.
      return option.Key;
    }
  }
}
