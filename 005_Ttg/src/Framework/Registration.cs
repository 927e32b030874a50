using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Framework
{
    /// <summary>Verwaltet die Lizenz der Installation.</summary>
    /// <remarks>
    /// Die Lizenzdaten (<see cref="RegistrationInfo.LicenseData"/>) kodiert der Lizenzserver. Das Verfahren, mit dem sie
    /// sich prüfen lassen, ist nicht Teil dieses Programms: Lizenzdaten, die nicht geprüft werden können, werden
    /// abgelehnt, und das Programm läuft als Demoversion.
    /// </remarks>
    public static partial class Registration
    {
        /// <summary>Der Name der Lizenzdatei im Datenordner.</summary>
        public const string LicenseFileName = "TLH to Go.license";

        /// <summary>Der Schlüssel der Adresse des Lizenzservers in der AppConfig.</summary>
        public const string ServerAddressKey = "License.ServerAddress";

        /// <summary>
        /// A separate isLoaded flag lets a null result, meaning unregistered, be cached as well, so
        /// the file is not read on every call.
        /// </summary>
        private static License currentLicense;
        private static bool isLoaded;

        /// <summary>Tritt ein, wenn sich die aktuelle Lizenz geändert hat.</summary>
        public static event EventHandler LicenseChanged;

        /// <summary>Gibt die aktuelle Lizenz zurück, oder null, wenn die Installation nicht registriert ist.</summary>
        public static License GetCurrentLicense()
        {
            if (!isLoaded)
            {
                // Set before loading. If loading throws, later calls return null without retrying.
                isLoaded = true;
                currentLicense = LoadLicense();
            }

            return currentLicense;
        }

        /// <summary>Legt die aktuelle Lizenz fest, nachdem sie online oder mit einer Lizenzdatei bestätigt wurde.</summary>
        public static void SetCurrentLicense(License license)
        {
            // An explicit license also counts as loaded, so a later GetCurrentLicense never
            // replaces it with the file contents.
            isLoaded = true;
            currentLicense = license;

            if (license != null)
            {
                // Null school fields are stored as empty strings.
                AppConfig.SetValue("License.SchoolNumber", license.SchoolNumber ?? string.Empty);
                AppConfig.SetValue("License.SchoolName", license.SchoolName ?? string.Empty);
            }
            else
            {
                AppConfig.RemoveKey("License.SchoolNumber");
                AppConfig.RemoveKey("License.SchoolName");
            }

            // Raised with a null sender, and also when the same license is set again.
            LicenseChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Prüft die Schulnummer und den Registrierungsschlüssel beim Lizenzserver.</summary>
        /// <returns>true, wenn der Server eine gültige Lizenz liefert; false, wenn er die Registrierung ablehnt; null, wenn er nicht erreichbar ist.</returns>
        public static bool? CheckOnline(string schoolNumber, string registrationKey, out License license)
        {
            license = null;
            var address = AppConfig.GetValue(ServerAddressKey) as string;

            // A missing or blank address gives null, the same as an unreachable server.
            if (string.IsNullOrWhiteSpace(address))
            {
                return null;
            }

            string answer;
            try
            {
                using (var client = new WebClient())
                {
                    var form = new NameValueCollection { { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey } };
                    answer = Encoding.UTF8.GetString(client.UploadValues(address, form)).Trim();
                }
            }
            catch (WebException exception) when (exception.Status == WebExceptionStatus.ProtocolError)
            {
                return false;
            }
            catch (WebException)
            {
                return null;
            }

            // The answer "false", in any case, is a rejection. Any other answer is treated as
            // license data.
            if (string.Equals(answer, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            license = DecodeLicense(answer);
            return license != null;
        }

        /// <summary>Prüft eine Lizenzdatei (offline) für die Schulnummer und den Registrierungsschlüssel.</summary>
        /// <returns>true, wenn die Datei eine gültige Lizenz der Schule enthält, andernfalls false.</returns>
        public static bool CheckOffline(string schoolNumber, string registrationKey, string path, out License license)
        {
            license = null;
            var info = ReadRegistrationInfo(path);

            // Requires a non-blank school number, and both number and key must equal the file's
            // values exactly and case-sensitively.
            if (info == null || string.IsNullOrWhiteSpace(schoolNumber) || info.SchoolNumber != schoolNumber || info.RegistrationKey != registrationKey)
            {
                return false;
            }

            license = DecodeLicense(info.LicenseData);
            return license != null;
        }

        /// <summary>Gibt an, ob die aktuelle Lizenz das Berichtsmodul (Zeugniseingabe) enthält.</summary>
        public static bool VerifyReportModule()
        {
            var license = GetCurrentLicense();
            // The module flag alone is not enough. A subscription must also be active.
            return license != null && license.HasReportModule && IsInForce(license);
        }

        /// <summary>Gibt an, ob die aktuelle Lizenz das Dokumentationsmodul enthält.</summary>
        public static bool VerifyDocumentationModule()
        {
            var license = GetCurrentLicense();
            return license != null && license.HasDocumentationModule && IsInForce(license);
        }

        /// <summary>Gibt an, ob die aktuelle Lizenz das Verweismodul (Laufbahn) enthält.</summary>
        public static bool VerifyReferenceModule()
        {
            var license = GetCurrentLicense();
            return license != null && license.HasReferenceModule && IsInForce(license);
        }

        // Ein abgelaufenes Abo gibt kein Modul mehr frei.
        private static bool IsInForce(License license)
        {
            // Licenses that are not subscriptions are always in force.
            return !license.IsSubscription || license.IsActiveSubscription;
        }

        // Die Lizenzdatei im Datenordner wird bei jedem Start erneut geprüft.
        private static License LoadLicense()
        {
            var path = Path.Combine(Folder.DynamicData, LicenseFileName);
            var info = ReadRegistrationInfo(path);

            License license;
            // The file's own number and key are passed, so the comparison in CheckOffline always
            // matches and only decoding decides. A null info skips CheckOffline.
            return info != null && CheckOffline(info.SchoolNumber, info.RegistrationKey, path, out license) ? license : null;
        }

        private static RegistrationInfo ReadRegistrationInfo(string path)
        {
            // A blank path or missing file means no registration.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (RegistrationInfo)new XmlSerializer(typeof(RegistrationInfo)).Deserialize(stream);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is InvalidOperationException)
            {
                return null;
            }
        }

        // Das Verfahren, mit dem der Lizenzserver die Lizenzdaten kodiert, ist nicht Teil dieses Programms.
        // Was nicht geprüft werden kann, gibt keine Lizenz frei.
        private static License DecodeLicense(string licenseData)
        {
            return null;
        }
    }
}
