namespace Jalbebex.Rescue.Services
{
    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.Services;

    /// <summary>
    /// The error reporting service.
    /// </summary>
    public class ErrorReportingService : IErrorReportingService
    {
        /// <summary>
        /// Gets the school number.
        /// </summary>
        /// <returns>The school number.</returns>
        public string GetSchoolNumber()
        {
            try
            {
                // A missing value, a non-string value (the cast throws) and a lookup failure all
                // yield the placeholder, so error reports never fail on license data.
                return (string)AppConfig.GetValue("License.SchoolNumber") ?? "<Unbekannt>";
            }
            catch
            {
                return "<Unbekannt>";
            }
        }

        /// <summary>
        /// Gets the school name.
        /// </summary>
        /// <returns>The school name.</returns>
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

        /// <summary>
        /// Gets the team work identity path.
        /// </summary>
        /// <returns>The full path for the currently active identity file.</returns>
        public string GetTeamworkIdentityPath() => null;
    }
}
