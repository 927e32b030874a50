/*
 * Trigger action that empties its target TextBox when invoked; when it is attached to a Button, it
 * replaces that button's tooltip with its own for as long as it stays attached.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Jalbebex.Ttg.Engine.Actions
{
  /// <summary>
  ///   Löscht den Text aus der Textbox. 
  /// </summary>
  public class ClearTextBoxAction: TargetedTriggerAction<TextBox>
  {
    /// <summary>
    /// Holds the button's tooltip from before attachment, so OnDetaching can put it back.
    /// </summary>
    private object originalToolTip;

    protected override void OnAttached()
    {
      base.OnAttached();

      if (AssociatedObject is Button)
      {
        Button button = (Button)AssociatedObject;
        
        originalToolTip = button.ToolTip;
        button.ToolTip = "Entfernt den gesamten Text";
      }
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      if (AssociatedObject is Button)
      {
        Button button = (Button)AssociatedObject;

        button.ToolTip = originalToolTip;
      }
    }

    protected override void Invoke(object parameter)
    {
      Target.Clear();
    }
  }
}
