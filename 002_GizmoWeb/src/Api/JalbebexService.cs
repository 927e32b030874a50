/*
 * Base class for services that call a remote function API for one school, which is identified by a
 * state and a number sent in the query string of every call. Subclasses use the protected
 * ExecuteAsync overloads, which accept only Payload types. Every overload funnels into
 * SendRequestAsync, which builds the URL and sends any JSON body through the HttpClient the
 * instance owns. It returns the status and raw body on success and throws JalbebexServiceException
 * otherwise. Dispose ends all use of the instance.
 */
using Newtonsoft.Json;
using Jalbebex.Gizmo.Web.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Jalbebex.Gizmo.Web.Api
{
    public abstract class JalbebexService : IDisposable
    {
        /// <summary>
        /// These two values are sent as schoolState and schoolNumber before any caller parameters.
        /// A caller parameter with either name is appended again, not substituted.
        /// </summary>
        private readonly string schoolState;
        private readonly string schoolNumber;

        private readonly HttpClient httpClient;

        private readonly string baseUrl;

        private bool isDisposed;

        protected JalbebexService(string baseUrl, string schoolState, string schoolNumber)
        {
            this.schoolState = schoolState;
            this.schoolNumber = schoolNumber;
            httpClient = new HttpClient();
            this.baseUrl = baseUrl;
        }

        public void Dispose()
        {
            // Repeated calls return here, and any later request throws ObjectDisposedException.
            if (isDisposed) return;
            httpClient.Dispose();
            isDisposed = true;
        }

        /// <summary>
        /// Both payload types must derive from Payload. Deserialization runs only on success
        /// because failures throw first.
        /// </summary>
        protected async Task<(HttpStatusCode, TResponsePayload)> ExecuteAsync<TRequestPayload, TResponsePayload>(
            HttpMethod method,
            string functionName,
            TRequestPayload payload,
            IDictionary<string, string> parameters = null)
                where TRequestPayload : Payload
                where TResponsePayload : Payload
        {
            var result = await SendRequestAsync(method, functionName, payload, parameters);
            return (result.Item1, JsonConvert.DeserializeObject<TResponsePayload>(result.Item2));
        }

        protected async Task<HttpStatusCode> ExecuteAsync<TRequestPayload>(
            HttpMethod method,
            string functionName,
            TRequestPayload payload,
            IDictionary<string, string> parameters = null)
                where TRequestPayload : Payload
            => (await SendRequestAsync(method, functionName, payload, parameters)).Item1;

        protected async Task<(HttpStatusCode, TResponsePayload)> ExecuteAsync<TResponsePayload>(
            HttpMethod method,
            string functionName,
            IDictionary<string, string> parameters = null)
            where TResponsePayload : Payload
        {
            var result = await SendRequestAsync(method, functionName, null, parameters);
            return (result.Item1, JsonConvert.DeserializeObject<TResponsePayload>(result.Item2));
        }

        /// <summary>
        /// Returns only the status and discards the body. Parameters must be passed, though null is
        /// accepted.
        /// </summary>
        protected async Task<HttpStatusCode> ExecuteAsync(HttpMethod method, string functionName, IDictionary<string, string> parameters)
            => (await SendRequestAsync(method, functionName, null, parameters)).Item1;

        /// <summary>
        /// The private protected access lets subclasses in this assembly read the raw string body
        /// without deserializing it.
        /// </summary>
        private protected async Task<(HttpStatusCode, string)> SendRequestAsync(
            HttpMethod method,
            string functionName,
            object payload,
            IDictionary<string, string> parameters)
        {
            if (isDisposed) throw new ObjectDisposedException(GetType().FullName);

            // Pieces are joined verbatim: baseUrl B, functionName F, state S, number N and
            // parameters {a: 1} give BF?schoolState=S&schoolNumber=N&a=1.
            var sb = new StringBuilder();
            sb.Append(baseUrl);
            sb.Append(functionName);
            sb.Append("?schoolState=");
            sb.Append(schoolState);
            sb.Append("&schoolNumber=");
            sb.Append(schoolNumber);
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    sb.Append("&");
                    sb.Append(parameter.Key);
                    sb.Append("=");
                    sb.Append(parameter.Value);
                }
            }

            using (var request = new HttpRequestMessage(method, sb.ToString()))
            {
                // Every request is stamped with the current UTC time in the Date header.
                request.Headers.Date = DateTimeOffset.UtcNow;
                // The body-less overloads pass null, so no content is attached.
                if (payload != null)
                {
                    var marshalledPayload = JsonConvert.SerializeObject(payload);
                    request.Content = new StringContent(marshalledPayload, Encoding.UTF8, "application/json");
                }

                var response = await httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var newContent = await response.Content.ReadAsStringAsync();
                    return (response.StatusCode, newContent);
                }
                // The exception carries the status code and the first x-s-error-code header value,
                // or null when that header is absent.
                string errorCode = null;
                if (response.Headers.TryGetValues("x-s-error-code", out var values))
                {
                    errorCode = values.FirstOrDefault();
                }
                throw new JalbebexServiceException($"The service request failed: '{response.ReasonPhrase}' ({errorCode}).", response.StatusCode, errorCode);
            }
        }
    }
}
