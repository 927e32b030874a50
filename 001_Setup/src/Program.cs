/*
 * Lets only one installer run at a time through a named global auto-reset event. The first process
 * creates the event, runs the WPF app and signals the event when the app ends. A later process
 * waits up to three seconds for that signal and runs normally if it arrives; otherwise it looks
 * for the running installer window and brings it to the front.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer
{
    public static class Program
    {
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr windowHandle, int showCommand);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        private static extern bool SystemParametersInfo(uint action, uint firstParam, uint secondParam, uint updateFlag);

        [STAThread]
        private static void Main()
        {
            // Code page 858 (zip entry names, RemoveInstaller.bat)
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // Auto-reset means one signal releases exactly one waiting later instance.
            using (var ewh = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\Jalbebex.Installer", out var createdNew))
            {
                if (!createdNew && !ewh.WaitOne(3000, false))
                {
                    // Matches on process name and exact window title; if nothing matches, this
                    // instance ends without showing anything.
                    var process = Process.GetProcessesByName("Installer").FirstOrDefault(p => p.MainWindowTitle == "Jalbebex Installer");

                    if (process != null)
                    {
                        const uint AIVTDIALOGTIMEOUT = 0x2001;
                        const int DIALOGTIMEOUT = 200000;

                        // The parameter under AIVTDIALOGTIMEOUT is set to 0 around the activation
                        // calls and afterwards set to DIALOGTIMEOUT.
                        SystemParametersInfo(AIVTDIALOGTIMEOUT, 0, 0, 3);
                        ShowWindowAsync(process.MainWindowHandle, 1);
                        SetForegroundWindow(process.MainWindowHandle);
                        SystemParametersInfo(AIVTDIALOGTIMEOUT, DIALOGTIMEOUT, DIALOGTIMEOUT, 3);
                    }
                }
                else
                {
                    try
                    {
                        var application = new App();
                        application.InitializeComponent();
                        application.Run();
                    }
                    finally
                    {
                        // Signals in finally so a waiting instance is released even when the app
                        // throws.
                        ewh.Set();
                    }
                }
            }
        }
    }
}
