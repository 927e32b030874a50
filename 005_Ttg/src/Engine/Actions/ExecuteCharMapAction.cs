/*
 * Trigger action that starts CharMap.exe from the 32-bit system folder. A missing file or a failed
 * start is reported through Dialog.ShowError instead of letting the exception escape.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interactivity;

using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Engine.Actions
{
  /// <summary>
  ///   Öffnet die Standard-Windows-Zeichentabelle (09.2017).
  /// </summary>
  public sealed class ExecuteCharMapAction: TriggerAction<DependencyObject>
  {
    #region Invoke
    protected override void Invoke(object parameter)
    {
      // SystemX86 names the 32-bit system directory, which on 32-bit Windows is the ordinary
      // system directory.
      string programPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "CharMap.exe");

      try
      {
        // Only the two exception types below are caught; any other exception from Process.Start
        // leaves Invoke.
        Process.Start(programPath);
      }
      catch (FileNotFoundException x)
      {
        Dialog.ShowError("Die Zeichentabelle wurde nicht gefunden", "Bitte vergewissern Sie sich, dass die Zeichentabelle installiert ist und versuchen Sie es anschließend erneut.", x, true, false);
      }
      catch (Win32Exception x)
      {
        Dialog.ShowError("Die Zeichentabelle konnte nicht geöffnet werden", Strings.ErrorRetry, x, true, false);
      }
    }
    #endregion
  }
}
