using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Jalbebex.Copernicus.Core.Payloads;
using Jalbebex.Copernicus.Core.Payloads.Models;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Api;
using Jalbebex.Gizmo.Storage;

namespace Jalbebex.Copernicus.Api
{
    /// <summary>
    /// Provides services for calling the Private-API.
    /// </summary>
    public sealed class CopernicusPrivateService : AuthenticatedJalbebexService
    {
        #region Instance Fields

        /// <summary>
        /// Comes from the login; every protected call below begins and ends a request on it.
        /// </summary>
        private readonly RequestProtection requestProtection;

        #endregion

        #region Instance Constructors

        /// <summary>
        /// Initializes a new <see cref="CopernicusPrivateService"/> instance.
        /// </summary>
        /// <param name="baseUrl">The base URL of the REST-API.</param>
        /// <param name="schoolState">The state ID of the school in which the API is called.</param>
        /// <param name="schoolNumber">The number of the school in which the API is called.</param>
        /// <param name="accountId">The id of the user who calles the API.</param>
        /// <param name="password">The password of the user who calles the API.</param>
        /// <param name="passwordSalt">The password salt of the user who calles the API.</param>
        /// <param name="passwordPrf">The password PRF of the user who calles the API.</param>
        /// <param name="passwordIterationCount">The password iteration count of the user who calles the API.</param>
        /// <param name="requestProtection">Provides the request protection information for the underlying login.</param>
        public CopernicusPrivateService(string baseUrl, string schoolState, string schoolNumber, Guid accountId, SecureString password, Byte[] passwordSalt, string passwordPrf, int passwordIterationCount, RequestProtection requestProtection) : base(baseUrl, schoolState, schoolNumber, accountId, password, passwordSalt, passwordPrf, passwordIterationCount) => this.requestProtection = requestProtection;

        #endregion

        #region Instance Methods

        /// <summary>
        /// Gets all accounts.
        /// </summary>
        /// <returns>A <see cref="Task{IEnumerable}"/> representing the asynchronous operation to request all accounts.</returns>
        public async Task<IEnumerable<AccountDescription>> GetAccountListAsync()
        {
            // Read-only call with no requestSalt or requestNonce headers; only the response
            // payload from the returned pair is used.
            GetAccountListResponsePayload responsePayload = (await base.ExecuteAsync<GetAccountListResponsePayload>(HttpMethod.Get, "GetAccountList").ConfigureAwait(false)).Item2;
            return responsePayload.Accounts;
        }

        /// <summary>
        /// Sets the type of a specific account.
        /// </summary>
        /// <param name="accountId">The ID of the account.</param>
        /// <param name="newAccountType">Type of the account.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation that sets the type of a specific account.</returns>
        public async Task SetAccountTypeAsync(Guid accountId, AccountType newAccountType)
        {
            // BeginRequest sits inside the try, so the finally block ends the request even if
            // beginning it, building the headers or the HTTP call throws.
            try
            {
                this.requestProtection.BeginRequest();

                SetAccountTypeRequestPayload requestPayload = new SetAccountTypeRequestPayload { AccountId = accountId, NewAccountType = newAccountType };
                // Salt and Nonce are read after BeginRequest, so the headers carry the values for
                // the request just begun, sent as their ToString text.
                Dictionary<string, string> requestHeader = new Dictionary<string, string> { { "requestSalt", this.requestProtection.Salt.ToString() }, { "requestNonce", this.requestProtection.Nonce.ToString() } };
                await base.ExecuteAsync(HttpMethod.Post, "SetAccountType", requestPayload, requestHeader).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success and on failure, so every call that begins a request also ends
                // it.
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Deletes an account.
        /// </summary>
        /// <param name="accountId">The ID of account which will be deleted.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation that deletes an account.</returns>
        public async Task DeleteAccountAsync(Guid accountId)
        {
            // Same begin/end pairing as in SetAccountTypeAsync.
            try
            {
                this.requestProtection.BeginRequest();

                DeleteAccountRequestPayload requestPayload = new DeleteAccountRequestPayload { AccountId = accountId };
                // Same protection headers as in SetAccountTypeAsync, read after BeginRequest for
                // the same reason.
                Dictionary<string, string> requestHeader = new Dictionary<string, string> { { "requestSalt", this.requestProtection.Salt.ToString() }, { "requestNonce", this.requestProtection.Nonce.ToString() } };
                await base.ExecuteAsync(HttpMethod.Post, "DeleteAccount", requestPayload, requestHeader).ConfigureAwait(false);
            }
            finally
            {
                this.requestProtection.EndRequest();
            }
        }

        #endregion
    }
}
