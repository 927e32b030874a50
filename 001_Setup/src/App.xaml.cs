/*
 * Hooks three global exception events (AppDomain, WPF dispatcher, Windows Forms thread), unless
 * the machine marks itself as a development machine. Every handler follows the same path: it
 * derives a numeric error code, writes the exception text to the Application event log, shows an
 * error box with that code, and then ends the process with the code as its exit status.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Jalbebex.Deployment.Installer
{
    public partial class App : Application
    {
        public App()
        {
            // On a development machine no handlers are attached, so exceptions keep their default
            // behavior.
            bool isDevelopmentMachine = IsDevelopmentMachine;

            if (!isDevelopmentMachine)
            {
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                DispatcherUnhandledException += OnDispatcherUnhandledException;
                System.Windows.Forms.Application.ThreadException += OnUnhandledExceptionThreadException;
            }
        }

        #region Property

        public static bool IsDevelopmentMachine
        {
            // Reads the machine-scope variable, not the process one, and compares it
            // case-sensitively with "True", so "true", "1" or an unset variable all give false.
            get => Environment.GetEnvironmentVariable("IsDevelopmentMachine", EnvironmentVariableTarget.Machine) == bool.TrueString;
        }

        #endregion

        #region Event Handler

        private static void OnUnhandledExceptionThreadException(object sender, ThreadExceptionEventArgs e)
        {
            var exception = e.Exception;

            if (exception == null)
            {
                return;
            }

            int hr = GetErrorCode(exception);
            LogException(exception);
            ShowErrorDialog(hr);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = (Exception)e.ExceptionObject;

            if (exception == null)
            {
                return;
            }

            int hr = GetErrorCode(exception);
            LogException(exception);
            ShowErrorDialog(hr);
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception == null)
            {
                return;
            }

            int hr = GetErrorCode(e.Exception);
            LogException(e.Exception);
            ShowErrorDialog(hr);

            e.Handled = true;
        }

        #endregion

        #region Function
        private static int GetErrorCode(Exception exception)
        {
            int hr;

            // Win32Exception derives from ExternalException, so it must be tested first; that way
            // its native code (for example 5) is used instead of the HRESULT its ErrorCode would
            // report.
            if (exception is Win32Exception)
            {
                hr = ((Win32Exception)exception).NativeErrorCode;
            }
            else if (exception is ExternalException)
            {
                hr = ((ExternalException)exception).ErrorCode;
            }
            else
            {
                hr = Marshal.GetHRForException(exception);
            }

            return hr;
        }

        private static void LogException(Exception exception)
        {
            // Any failure here, such as lacking the rights to create the event source, is
            // swallowed so the dialog and the exit still follow.
            try
            {
                const string source = "Jalbebex Installer";

                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "Application");
                }

                new EventLog { Source = source }.WriteEntry(exception.ToString(), EventLogEntryType.Error);
            }
            catch (Exception)
            {
            }
        }

        private static void ShowErrorDialog(int errorCode)
        {
            try
            {
                // X8 prints the code as eight hex digits, so -2147467259 shows as 0x80004005 and 5
                // shows as 0x00000005.
                MessageBox.Show($"Entschuldigung! Das hätte nicht passieren sollen.\nDie vorgesehene Aktion kann leider nicht ausgeführt werden.\n\nFehlercode: 0x{errorCode:X8}\n\nDie Anwendung wird beendet.", "Ein unbekannter Fehler ist aufgetreten", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // This runs in finally, so the process exits with the same code even if the
                // message box throws.
                Environment.Exit(errorCode);
            }
        }
        #endregion
    }
}
