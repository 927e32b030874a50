/*
 * Client side of a signed HTTP API. The constructor derives a shared key from the password with
 * Pbkdf2.DeriveKey and keeps it only in DPAPI-protected form for the current user. Every
 * ExecuteAsync overload funnels into SendRequestAsync, which does the following: builds the URL
 * with school and account query parameters, stamps the Date header, attaches any payload as JSON,
 * briefly unprotects the key to sign through Signature.GenerateAsync, and sends the request. A
 * success returns the status code and raw body for the overload to deserialize or drop; any other
 * status becomes a JalbebexServiceException carrying the server's x-s-error-code.
 */
using Newtonsoft.Json;

using Jalbebex.Gizmo.Security.Crypto;
using Jalbebex.Gizmo.Web.Exceptions;

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Jalbebex.Gizmo.Web.Api
{
    public abstract class AuthenticatedJalbebexService : IDisposable
    {
        /// <summary>
        /// Created once when the type is initialized and shared by all instances, so a protected
        /// secret can only be unprotected while this process lives.
        /// </summary>
        protected static readonly byte[] Entropy = Guid.NewGuid().ToByteArray();

        private readonly Guid accountId;
        private readonly HttpClient httpClient;
        private readonly string baseUrl;

        /// <summary>
        /// Holds the derived key only in protected form; the plain key exists just during
        /// construction and while a request is being signed.
        /// </summary>
        protected readonly byte[] protectedSharedSecret;

        private bool isDisposed;

        protected AuthenticatedJalbebexService(string baseUrl, string schoolState, string schoolNumber, Guid accountId, System.Security.SecureString password, byte[] passwordSalt, string passwordPrf, int passwordIterationCount)
        {
            SchoolState = schoolState;
            SchoolNumber = schoolNumber;

            this.accountId = accountId;
            this.httpClient = new HttpClient();
            this.baseUrl = baseUrl;

            var sharedSecret = Pbkdf2.DeriveKey(password, passwordSalt, passwordPrf, passwordIterationCount);

            try
            {
                this.protectedSharedSecret = ProtectedData.Protect(sharedSecret, Entropy, DataProtectionScope.CurrentUser);
            }
            finally
            {
                // Zeroes the plain key even if Protect throws, so it does not linger in memory.
                Array.Clear(sharedSecret, 0, sharedSecret.Length);
            }
        }

        public string SchoolState { get; }
        public string SchoolNumber { get; }

        public void Dispose()
        {
            if (isDisposed)
                return;

            httpClient.Dispose();

            isDisposed = true;
        }

        /// <summary>
        /// SendRequestAsync throws on any status outside 200–299, so the status code these
        /// overloads return is always a success code.
        /// </summary>
        protected async Task<(HttpStatusCode statusCode, TResponsePayload payload)> ExecuteAsync<TRequestPayload, TResponsePayload>(HttpMethod method, string functionName, TRequestPayload payload, System.Collections.Generic.IDictionary<string, string> parameters = null)
        {
            var (statusCode, json) = await SendRequestAsync(method, functionName, payload, parameters).ConfigureAwait(false);
            return (statusCode, JsonConvert.DeserializeObject<TResponsePayload>(json));
        }

        protected async Task<HttpStatusCode> ExecuteAsync<TRequestPayload>(HttpMethod method, string functionName, TRequestPayload payload, System.Collections.Generic.IDictionary<string, string> parameters = null)
        {
            // The response body is read but dropped here.
            var (statusCode, json) = await SendRequestAsync(method, functionName, payload, parameters).ConfigureAwait(false);
            return statusCode;
        }

        protected async Task<(HttpStatusCode statusCode, TResponsePayload payload)> ExecuteAsync<TResponsePayload>(HttpMethod method, string functionName, System.Collections.Generic.IDictionary<string, string> parameters = null)
        {
            var (statusCode, json) = await SendRequestAsync(method, functionName, null, parameters).ConfigureAwait(false);
            return (statusCode, JsonConvert.DeserializeObject<TResponsePayload>(json));
        }

        protected async Task<HttpStatusCode> ExecuteAsync(HttpMethod method, string functionName, System.Collections.Generic.IDictionary<string, string> parameters = null)
        {
            var (statusCode, json) = await SendRequestAsync(method, functionName, null, parameters).ConfigureAwait(false);
            return statusCode;
        }

        private protected async Task<(HttpStatusCode statusCode, string json)> SendRequestAsync(HttpMethod method, string functionName, object payload, System.Collections.Generic.IDictionary<string, string> parameters)
        {
            if (isDisposed)
                throw new ObjectDisposedException(this.GetType().FullName);

            // baseUrl and functionName are joined with no separator, e.g. functionName "sheets"
            // gives baseUrl + "sheets?schoolState=…&schoolNumber=…&accountId=" followed by 32 hex
            // digits from format N. Extra keys and values go in as given, so they must already be
            // URL-safe.
            var uriString = new StringBuilder();
            uriString.Append(baseUrl);
            uriString.Append(functionName);
            uriString.Append("?schoolState=");
            uriString.Append(SchoolState);
            uriString.Append("&schoolNumber=");
            uriString.Append(SchoolNumber);
            uriString.Append("&accountId=");
            uriString.Append(accountId.ToString("N"));
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    uriString.Append('&');
                    uriString.Append(parameter.Key);
                    uriString.Append('=');
                    uriString.Append(parameter.Value);
                }
            }

            using (var request = new HttpRequestMessage(method, uriString.ToString()))
            {
                // Date must be set before signing because it is part of the signed string, and the
                // server checks that it lies within 15 minutes of its clock.
                request.Headers.Date = DateTimeOffset.UtcNow;

                // Content must also exist before signing, since its length, type, encoding and MD5
                // enter the signature.
                if (payload != null)
                {
                    var json = JsonConvert.SerializeObject(payload);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                byte[] signature;
                // Unprotected only for the length of signing and zeroed in finally, even if
                // signing fails.
                var sharedSecret = ProtectedData.Unprotect(protectedSharedSecret, Entropy, DataProtectionScope.CurrentUser);
                try
                {
                    signature = await Signature.GenerateAsync(request, sharedSecret).ConfigureAwait(false);
                }
                finally
                {
                    Array.Clear(sharedSecret, 0, sharedSecret.Length);
                }

                // The header holds the scheme constant, one space, then the Base64 signature,
                // which is the two-part form IsValidAsync splits.
                request.Headers.Authorization = new AuthenticationHeaderValue(Signature.AuthorizationScheme, Convert.ToBase64String(signature));

                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return (response.StatusCode, json);
                }

                // The code comes from the x-s-error-code header written by ErrorCodeResult; when
                // that header is absent it stays null and the message ends in "()", e.g. "Function
                // 'sheets' failed: Not Found (SheetNotFound)."
                string errorCode = null;
                if (response.Headers.TryGetValues("x-s-error-code", out var headerValues))
                    errorCode = headerValues.FirstOrDefault();

                throw new JalbebexServiceException($"Function '{functionName}' failed: {response.ReasonPhrase} ({errorCode}).", response.StatusCode, errorCode);
            }
        }
    }
}
