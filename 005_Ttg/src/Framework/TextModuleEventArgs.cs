using System;
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Stellt die Daten für Ereignisse bereit, die einen Textbaustein betreffen.</summary>
  public sealed class TextModuleEventArgs : EventArgs
  {
    /// <summary>Initialisiert eine neue Instanz der <see cref="TextModuleEventArgs"/>-Klasse.</summary>
    /// <param name="textModule">Der Textbaustein.</param>
    public TextModuleEventArgs(TextModule textModule)
    {
      // There is no null check, so a null text module is stored and passed to handlers.
      TextModule = textModule;
    }

    /// <summary>Gibt den Textbaustein zurück.</summary>
    /// <returns>Der Textbaustein.</returns>
    public TextModule TextModule { get; private set; }
  }

  /// <summary>Stellt eine konstante Auflistung von wiederkehrenden Textbausteinen bereit.</summary>
  public static class TextModuleFlag
  {
    /// <summary>Bedeutet das kein Wert gesetzt ist.</summary>
    public static int None = 0;

    /// <summary>Gibt an, ob die Zeile gelb markiert ist.</summary>
    public static int Yellow = 1;

    /// <summary>Gibt an, ob die Zeile grün markiert ist.</summary>
    public static int Green = 2;

    /// <summary>Gibt an, ob die Zeile blau markiert ist.</summary>
    public static int Blue = 3;

    /// <summary>Gibt an, ob die Zeile violett markiert ist.</summary>
    public static int Violet = 4;

    /// <summary>Gibt an, ob die Zeile rot markiert ist.</summary>
    public static int Red = 5;
  }
}
