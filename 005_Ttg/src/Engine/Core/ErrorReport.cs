/*
 * Builds plain-text error reports with the program version, system, machine and installation
 * details and writes them into the ErrorReports folder under Folder.DynamicData. SendAsync does
 * this work on a thread-pool task. The optional Service, set by the program at start, adds the
 * school and Teamwork lines when present. The two helpers swallow every exception and return an
 * empty string or 0 instead. A failure while writing a report is logged as handled and, unless
 * silent, shown through Dialog.ShowError, which moves the call to the UI thread itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Services;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Erstellt Fehlerberichte mit den Angaben zum System und legt sie im Ordner "ErrorReports" der Daten ab.
    /// </summary>
    public static class ErrorReport
    {
        /// <summary>
        /// Die Angaben zur Installation (Schule, Teamwork-Identität), die das Programm beim Start setzt.
        /// </summary>
        public static IErrorReportingService Service { get; set; }

        /// <summary>
        /// Reads the UUID of the first Win32_ComputerSystemProduct instance over WMI and lowercases
        /// it; the result is empty when there is no instance, no Uuid value, or WMI fails.
        /// </summary>
        public static string GetFirstMachineId()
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
        /// Die Release-Nummer des installierten .NET Framework 4.x, 0 wenn keines gefunden wurde.
        /// </summary>
        public static int GetDotNetRelease()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    // The "as int?" cast yields null for a missing value or one stored with
                    // another type, so both give 0, as does a missing key.
                    return key?.GetValue("Release") as int? ?? 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the running task so callers can await it; Dialog.ShowError starts it without
        /// waiting.
        /// </summary>
        public static Task SendAsync(Exception exception, bool silent = true)
        {
            return Task.Run(() =>
            {
                try
                {
                    var report = new StringBuilder();
                    report.AppendLine("Zeitpunkt: " + DateTime.Now.ToString("s"));
                    report.AppendLine("Version: " + EntryAssembly.Version);
                    report.AppendLine("System: " + Environment.OSVersion + ", .NET " + Environment.Version);
                    report.AppendLine("Computer: " + GetFirstMachineId());
                    // Without a Service the school and Teamwork lines are left out; a null
                    // Teamwork path is written as "-".
                    if (Service != null)
                    {
                        report.AppendLine("Schule: " + Service.GetSchoolNumber() + " " + Service.GetSchoolName());
                        report.AppendLine("Teamwork: " + (Service.GetTeamworkIdentityPath() ?? "-"));
                    }
                    report.AppendLine();
                    report.AppendLine(exception.ToString());
                    var folder = Path.Combine(Folder.DynamicData, "ErrorReports");
                    Directory.CreateDirectory(folder);
                    // The file name is local time down to milliseconds (year, month, day, hyphen,
                    // hours, minutes, seconds, hyphen, milliseconds), so reports written within
                    // the same second still get separate files.
                    File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt"), report.ToString());
                }
                catch (Exception ex)
                {
                    Event.LogException(ex, true);
                    // The error dialog is passed no exception, so it neither logs again nor starts
                    // another report.
                    if (!silent)
                    {
                        UI.Dialog.ShowError(global::Jalbebex.Ttg.Text.Resources.Strings.ErrorReportSendFailed, null, null, true, false);
                    }
                }
            });
        }
    }
}
