/*
 * Wraps a WPF window's native handle so Windows Forms APIs can use it as an owner.
 */
using System.Windows;
using System.Windows.Interop;

namespace Jalbebex.Ttg.Engine.UI.WinForms {

  public class Win32Window : System.Windows.Forms.IWin32Window {

    public Win32Window(Window window) {
      this.Handle = new WindowInteropHelper(window).Handle;
    }

    public System.IntPtr Handle { get; }

  }

}
