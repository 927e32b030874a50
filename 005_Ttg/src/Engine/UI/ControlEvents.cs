/*
 * Attached property that lets XAML attach an ICommand to a control's MouseDoubleClick event, wired
 * up by EventBehaviourFactory.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI
{
  public static class ControlEvents
  {
    #region MouseDoubleClick

    /// <summary>
    /// Registered under the name "MouseDoubleClick" with ControlEvents as owner, which the Get/Set
    /// pair below must match.
    /// </summary>
    public static readonly DependencyProperty MouseDoubleClickProperty = EventBehaviourFactory.CreateCommandExecutionEventBehaviour(Control.MouseDoubleClickEvent, "MouseDoubleClick", typeof(ControlEvents));

    public static void SetMouseDoubleClick(DependencyObject dependencyObject, ICommand value)
    {
      dependencyObject.SetValue(MouseDoubleClickProperty, value);
    }

    public static ICommand GetMouseDoubleClick(DependencyObject dependencyObject)
    {
      // Returns null when the property is unset or holds a non-command value.
      return dependencyObject.GetValue(MouseDoubleClickProperty) as ICommand;
    }

    #endregion
  }
}
