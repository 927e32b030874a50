/*
 * Opens the default browser on Google Maps for a student's address, showing directions to the
 * school when the school's address settings are complete and only the student's place otherwise.
 */
namespace Jalbebex.Ttg
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    using Jalbebex.Ttg.BusinessLogicLayer.Models;
    using Jalbebex.Ttg.Engine.Diagnostics;
    using Jalbebex.Ttg.Engine.UI;

    public static class GoogleMaps
    {
        const string GoogleKey = "GOOGLE_API_KEY_PLACEHOLDER";

        public static void Show([NotNull]Student student)
        {
            Release.Validate<ArgumentNullException>(student != null);

            // Each part is URL-escaped before the check; a null becomes empty and triggers the
            // info dialog below.
            string studentStreet = Uri.EscapeDataString(student.Street ?? String.Empty);
            string studentZipCode = Uri.EscapeDataString(student.ZipCode ?? String.Empty);
            string studentPlace = Uri.EscapeDataString(student.Place ?? String.Empty);
            if (string.IsNullOrWhiteSpace(studentStreet) || string.IsNullOrWhiteSpace(studentZipCode) || string.IsNullOrWhiteSpace(studentPlace)) {
                Dialog.ShowInfo("Für diese Funktion werden Straße, PLZ und Ort des Schülers benötigt");
                return;
            }
            // Builds street,+zip+place; e.g. "Main St 1", "12345" and "Town" give
            // "Main%20St%201,+12345+Town".
            string studentPlacemark = studentStreet + ",+" + studentZipCode + "+" + studentPlace;

            string schoolStreet = Uri.EscapeDataString((string)Setting.Get("School.Street") ?? String.Empty);
            string schoolZipCode = Uri.EscapeDataString((string)Setting.Get("School.ZipCode") ?? String.Empty);
            string schoolPlace = Uri.EscapeDataString((string)Setting.Get("School.Place") ?? String.Empty);

            string query;
            // Any missing school field falls back to a single place query instead of directions.
            if (string.IsNullOrWhiteSpace(schoolStreet) || string.IsNullOrWhiteSpace(schoolZipCode) || string.IsNullOrWhiteSpace(schoolPlace)) {
                query = "place" + "/" + studentPlacemark + "/";
            }
            else {
                string schoolPlacemark = schoolStreet + ",+" + schoolZipCode + "+" + schoolPlace;
                query = "dir" + "/" + studentPlacemark + "/" + schoolPlacemark + "/";
            }

            try {
                // UseShellExecute lets the system hand the https address to the registered
                // browser.
                Process.Start(new ProcessStartInfo("https://www.google.com/maps/" + query) { UseShellExecute = true });
            }
            catch (Win32Exception exception) {
                // Win32Exception arises when no program can open the address, so the user gets an
                // error dialog instead of a crash.
                Dialog.ShowError("Der Browser konnte nicht gestartet werden", "Vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.", exception);
            }
        }
    }
}
