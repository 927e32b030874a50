using System;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Jalbebex.Copernicus.Core.Payloads;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Api;
using Jalbebex.Gizmo.Framework;
using Jalbebex.Gizmo.Security.Crypto;
using Jalbebex.Gizmo.Security.Extensions;
using Jalbebex.Gizmo.Storage;

namespace Jalbebex.Copernicus.Api
{
    /// <summary>
    /// Provides services for logging into the REST-API.
    /// </summary>
    public sealed class CopernicusLoginService : AuthenticatedJalbebexService
    {
        #region Instance Fields

        /// <summary>
        /// Fixed at construction and sent unchanged as ApplicationName in every login request.
        /// </summary>
        private readonly string applicationName;

        #endregion

        #region Instance Constructors

        /// <summary>
        /// Initializes a new <see cref="CopernicusLoginService"/> instance.
        /// </summary>
        /// <param name="baseUrl">The base URL of the REST-API.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <param name="schoolState">The state ID of the school in which the API is called.</param>
        /// <param name="schoolNumber">The number of the school in which the API is called.</param>
        /// <param name="accountId">The id of the user who calles the API.</param>
        /// <param name="password">The password of the user who calles the API.</param>
        /// <param name="passwordSalt">The password salt of the user who calles the API.</param>
        /// <param name="passwordPrf">The password PRF of the user who calles the API.</param>
        /// <param name="passwordIterationCount">The password iteration count of the user who calles the API.</param>
        public CopernicusLoginService(string baseUrl, string applicationName, string schoolState, string schoolNumber, Guid accountId, SecureString password, Byte[] passwordSalt, string passwordPrf, int passwordIterationCount) : base(baseUrl, schoolState, schoolNumber, accountId, password, passwordSalt, passwordPrf, passwordIterationCount) => this.applicationName = applicationName;

        #endregion

        #region Instance Methods

        /// <summary>
        /// Requests the login to the service.
        /// </summary>
        /// <returns>The account type and the request protection information of the login.</returns>
        public async Task<(AccountType, RequestProtection)> LoginAsync()
        {
            string platformName = GetPlatformName();

            // The device is named after the local machine name, sent together with the OS name and
            // the application name.
            LoginRequestPayload requestPayload = new LoginRequestPayload { DeviceName = Environment.MachineName, PlatformName = platformName, ApplicationName = this.applicationName };
            // ExecuteAsync returns a pair; only its second element, the response payload, is used
            // here.
            LoginResponsePayload responsePayload = (await base.ExecuteAsync<LoginRequestPayload, LoginResponsePayload>(HttpMethod.Post, "Login", requestPayload).ConfigureAwait(false)).Item2;
            // The request salt from the response seeds the RequestProtection that
            // CopernicusPrivateService takes, so its protected calls depend on this login.
            return (responsePayload.AccountType, new RequestProtection(responsePayload.RequestSalt));
        }

        /// <summary>
        /// Gets the OS version name.
        /// </summary>
        /// <returns>OS version.</returns>
        private static string GetPlatformName()
        {
            // Checks run in this order and the first one that holds decides the name; the order
            // matters only if more than one can hold.
            if (WindowsOs.IsWindowsXp)
            {
                return "Windows XP";
            }
            if (WindowsOs.IsWindowsVista)
            {
                return "Windows Vista";
            }
            if (WindowsOs.IsWindows7)
            {
                return "Windows 7";
            }
            if (WindowsOs.IsWindows8)
            {
                return "Windows 8";
            }
            if (WindowsOs.IsWindows81)
            {
                return "Windows 8.1";
            }
            if (WindowsOs.IsWindows10)
            {
                return "Windows 10";
            }

            // Fixed fallback sent for any OS that none of the checks above matches.
            return "Unbekannt";
        }

        #endregion
    }
}
