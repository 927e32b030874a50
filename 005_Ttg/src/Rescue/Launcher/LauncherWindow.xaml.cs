/*
 * Shows the launcher window, which has three groups of labelled buttons. Each label maps to an
 * action that closes the dialog with a result (sometimes setting CommandLine first), opens a file
 * relative to Folder.Root or a web page, or opens the repair dialog. On load, a /sync or /ttg
 * argument closes the window at once with a true result. A static flag limits this to the first
 * window of the process. The title section moves the window itself, and it can pull a maximized
 * window back to its normal state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Launcher.Core;
using Jalbebex.Launcher.UserControls;

namespace Jalbebex.Launcher
{
    public partial class LauncherWindow : Window
    {
        private static readonly string MachineId = GetFirstMachineId();
        /// <summary>
        /// True only when this machine's product UUID equals the fixed value here. RunExe and
        /// RunPdf use it to decide whether Bin is added to the root folder.
        /// </summary>
        private static bool IsMark = MachineId == "03aa02fc-0414-0527-8e06-830700080009";

        private Dictionary<string, Action> groupButtons;
        /// <summary>
        /// Holds the tick count of the last recorded left press on the title section, or 0 after a
        /// press that came within the double-click time of the one before.
        /// </summary>
        private long lastMouseLeftButtonUp;
        /// <summary>
        /// It is static, so command-line switches are acted on by the first LauncherWindow only,
        /// even if another window is shown later in the same process.
        /// </summary>
        private static bool areStartOptionsTaken;
        /// <summary>
        /// Holds the screen position of the pointer, in pixels, at the last left press on the title
        /// section. TitleSectioMouseMove compares against it.
        /// </summary>
        private System.Drawing.Point position;

        public LauncherWindow()
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            AppTitle = info.ProductName;
            AppVersion = info.ProductVersion;
            // The build number counts days from this base date, so build 365 shows the day 365
            // days after it.
            DateTime dateTime = new DateTime(2000, 1, 1);
            dateTime = dateTime.AddDays(info.FileBuildPart);
            AppDate = dateTime.ToShortDateString();
            // InitializeComponent must run first, because InitializeGroupButtons adds labels to
            // the AppGroup, RepairGroup and HelpGroup controls that the XAML creates.
            InitializeComponent();
            InitializeGroupButtons();
            Loaded += (s, a) =>
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                if (areStartOptionsTaken) return;
                areStartOptionsTaken = true;
                // Each argument is compared case-insensitively, including the executable path at
                // index 0. Only /sync sets CommandLine, so /ttg closes the window with CommandLine
                // still null.
                if (Environment.GetCommandLineArgs().Any(c => c.ToLower() == "/sync"))
                {
                    CommandLine = "/sync";
                    // Setting DialogResult on a window opened with ShowDialog closes it and makes
                    // ShowDialog return this value.
                    DialogResult = true;
                }

                if (Environment.GetCommandLineArgs().Any(c => c.ToLower() == "/ttg"))
                {
                    DialogResult = true;
                }
            };
        }

        /// <summary>
        /// Stays null unless an action sets it: /sync comes from the command line, /e and /m from
        /// the two repair buttons.
        /// </summary>
        public string CommandLine { get; private set; }

        public string AppTitle { get; }

        public string AppVersion { get; }

        public string AppDate { get; }

        /// <summary>
        /// Reads the first Win32_ComputerSystemProduct instance and returns its Uuid in lower case.
        /// It returns an empty string when there is no instance, no value or any exception.
        /// </summary>
        private static string GetFirstMachineId()
        {
            try
            {
                var uuidSearcher = new ManagementClass("Win32_ComputerSystemProduct");
                var firstProduct = uuidSearcher.GetInstances().OfType<ManagementObject>().FirstOrDefault();
                return (firstProduct?.Properties["Uuid"]?.Value?.ToString() ?? string.Empty).ToLower();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// All three group handlers pass only the button label to GroupButtonClick, because the
        /// label alone picks the action.
        /// </summary>
        private void AppGroupButtonClick(object sender, GroupButtonClickArgs args)
        {
            GroupButtonClick(args.GroupButtonName);
        }

        private void RepairGroupButtonClick(object sender, GroupButtonClickArgs args)
        {
            GroupButtonClick(args.GroupButtonName);
        }

        private void HelpGroupButtonClick(object sender, GroupButtonClickArgs args)
        {
            GroupButtonClick(args.GroupButtonName);
        }

        /// <summary>
        /// Each group's dictionary feeds both that group's button list and the shared groupButtons
        /// map. Dictionary.Add throws on a repeated key, so labels must be unique across all three
        /// groups.
        /// </summary>
        private void InitializeGroupButtons()
        {
            groupButtons = new Dictionary<string, Action>();
            Dictionary<string, Action> appGroupButtons = new Dictionary<string, Action>()
            {
                { "TLH to Go starten", () =>
                    {
                        DialogResult = true;
                    } },
            };

            Dictionary<string, Action> repairGroupButtons = new Dictionary<string, Action>()
            {
                { "Notfallsicherung einlesen", () =>
                    {
                        CommandLine = "/e";
                        DialogResult = true;
                    } },
                { "Datensicherung einlesen", () =>
                    {
                        CommandLine = "/m";
                        DialogResult = true;
                    } },
                { "Problemlösung", RepairBinaries },
                { "TeamViewer starten", () =>
                    {
                        // RunExe resolves the file inside the install folder rather than through
                        // the PATH.
                        RunExe("TeamViewerQS.exe");
                    } }
            };

            Dictionary<string, Action> helpGroupButtons = new Dictionary<string, Action>()
            {
                { "Handbuch für TLH to Go", () =>
                    {
                        RunPdf(@"Help\Handbuch TLH to Go.pdf");
                    } },
                { "Häufig gestellte Fragen", () =>
                    {
                        RunWeb("http://www.vendor.example/faq/");
                    } },
                { "Nachricht an das TLH-Team", () =>
                    {
                        RunWeb("http://www.vendor.example/kontakt/");
                    } }
            };

            foreach (KeyValuePair<string, Action> keyValuePair in appGroupButtons)
            {
                AppGroup.Buttons.Add(keyValuePair.Key);
                groupButtons.Add(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (KeyValuePair<string, Action> keyValuePair in repairGroupButtons)
            {
                RepairGroup.Buttons.Add(keyValuePair.Key);
                groupButtons.Add(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (KeyValuePair<string, Action> keyValuePair in helpGroupButtons)
            {
                HelpGroup.Buttons.Add(keyValuePair.Key);
                groupButtons.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Builds root\Bin\fileName, but leaves out Bin when IsMark is true and the root starts
        /// with s:\ in any case. For example, root C:\App always gives C:\App\Bin\fileName, while
        /// root S:\App on the matching machine gives S:\App\fileName.
        /// </summary>
        private void RunExe(string fileName)
        {
            string str = Folder.Root;
            if (!IsMark || !str.ToLower().StartsWith("s:\\"))
                str = Path.Combine(str, "Bin");
            string fileName1 = Path.Combine(str, fileName);
            try
            {
                // Any start failure, such as a missing file, is shown in a message box with the
                // exception text instead of being thrown on.
                Process.Start(fileName1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Das Programm konnte nicht gestartet werden.\r\n\r\nMeldung:\r\n" + ex.Message, AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void RunPdf(string fileName)
        {
            string str = Folder.Root;
            if (!IsMark || !str.ToLower().StartsWith("s:\\"))
                str = Path.Combine(str, "Bin");
            string fileName1 = Path.Combine(str, fileName);
            try
            {
                // UseShellExecute hands the file to the system's default handler for its type. The
                // error text ignores the exception and assumes no PDF handler is set.
                Process.Start(new ProcessStartInfo(fileName1) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Die PDF-Datei konnte nicht gestartet werden.\nMöglicherweise wurde noch kein Standardprogramm für PDF-Dateien definiert.", AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void RunWeb(string address)
        {
            try
            {
                // Shell execution opens the address in the default browser.
                Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Der Webbrowser konnte nicht geöffnet werden.\nMöglicherweise wurde noch kein Standard-Webbrowser definiert.", AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Opens the repair dialog modally. The launcher stays open and gets input back only after
        /// the repair dialog closes.
        /// </summary>
        private void RepairBinaries()
        {
            RepairDialog dlg = new RepairDialog();
            dlg.ShowDialog();
        }

        private void GroupButtonClick(string groupButtonName)
        {
            Action action;
            // Labels without an entry, or with a null action, are ignored.
            if (!groupButtons.TryGetValue(groupButtonName, out action) || action == null)
                return;
            action();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs args)
        {
            DialogResult = false;
        }

        private void ChangeListLinkClick(object sender, RoutedEventArgs args)
        {
            RunWeb("https://www.vendor.example/aktuelle-aenderungen-fuer-tlh-to-go/");
        }

        private void TitleSectionMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                position = System.Windows.Forms.Control.MousePosition;
                // A press within the system double-click time of the previous recorded press
                // resets the stamp to 0. A third quick press then starts a new pair instead of
                // pairing with the second.
                if (lastMouseLeftButtonUp > 0L && TimeSpan.FromTicks(DateTime.Now.Ticks - lastMouseLeftButtonUp).TotalMilliseconds <= System.Windows.Forms.SystemInformation.DoubleClickTime)
                    lastMouseLeftButtonUp = 0L;
                else
                    lastMouseLeftButtonUp = DateTime.Now.Ticks;
                // DragMove is only started from the normal state. A maximized window is handled
                // instead by TitleSectioMouseMove once the pointer moves.
                if (WindowState == WindowState.Normal)
                    DragMove();
            }
        }

        private void TitleSectioMouseMove(object sender, MouseEventArgs e)
        {
            System.Drawing.Point mousePosition = System.Windows.Forms.Control.MousePosition;
            // Goes on only while the left button is held on a window that is not in the normal
            // state. The pointer must also have moved more than 2 pixels on some axis and less
            // than 10 on both. For example, 5 pixels right and 0 down restores the window; 12
            // pixels right does nothing.
            if (e.LeftButton != MouseButtonState.Pressed || WindowState == WindowState.Normal || (Math.Abs(position.X - mousePosition.X) <= 2 && Math.Abs(position.Y - mousePosition.Y) <= 2) || Math.Abs(position.X - mousePosition.X) >= 10 || Math.Abs(position.Y - mousePosition.Y) >= 10)
                return;
            // Top is set before the state changes back to normal so the restored window starts at
            // the top of the screen. DragMove then lets the pointer carry it.
            Top = 0.0;
            WindowState = WindowState.Normal;
            DragMove();
        }
    }
}
