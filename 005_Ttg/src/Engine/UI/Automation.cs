/*
 * Presses a WPF button programmatically by asking its automation peer for the Invoke pattern and
 * invoking it.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.UI
{
  public static class Automation
  {
    public static void ClickButton(Button button)
    {
      // Null or disabled buttons are silently skipped rather than invoked or reported.
      if (button == null || !button.IsEnabled) return;
      var peer = new ButtonAutomationPeer(button);
      var invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
      if (invokeProv == null)
      {
        throw new InvalidStateException("Cannot access interface 'IInvokeProvider'.");
      }
      invokeProv.Invoke();
    }
  }
}
