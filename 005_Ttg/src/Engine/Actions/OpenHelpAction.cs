/*
 * Trigger action that passes its HelpId to Help.Help.Show when invoked, and does nothing while
 * HelpId is null, empty or whitespace.
 */
using System.Windows;
using System.Windows.Interactivity;

using Jalbebex.Ttg.Engine.Help;

namespace Jalbebex.Ttg.Engine.Actions
{
  public sealed class OpenHelpAction: TriggerAction<DependencyObject>
  {
    // Eigenschaften
    #region HelpId
    public string HelpId
    {
      get;
      set;
    }
    #endregion

    // Funktionen
    #region Invoke
    protected override void Invoke(object parameter)
    {
      if (string.IsNullOrWhiteSpace(HelpId))
        return;

      Help.Help.Show(HelpId);
    }
    #endregion
  }
}
