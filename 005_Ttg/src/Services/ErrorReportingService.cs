/*
 * Supplies school details and the identity path for error reports. Licence values are read from
 * AppConfig, and "<Unbekannt>" is returned when a value is null or reading it throws, including
 * when the stored value is not a string.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Services;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Services
{
    public class ErrorReportingService : IErrorReportingService
    {
        public string GetSchoolNumber()
        {
            try
            {
                return (string)AppConfig.GetValue("License.SchoolNumber") ?? "<Unbekannt>";
            }
            catch
            {
                return "<Unbekannt>";
            }
        }

        public string GetSchoolName()
        {
            try
            {
                return (string)AppConfig.GetValue("License.SchoolName") ?? "<Unbekannt>";
            }
            catch
            {
                return "<Unbekannt>";
            }
        }

        public string GetTeamworkIdentityPath()
        {
            // Passed straight through from NoonService, with no fallback.
            return NoonService.GetIdentityPath();
        }
    }
}
