/*
 * Wraps named server endpoints for sheets, templates, sheet results, sheet nodes and sheet values
 * as typed async methods on top of the authenticated base service. The base service receives the
 * school and account credentials and carries out every exchange through ExecuteAsync. Each method
 * builds either a request payload or a query-parameter dictionary, calls one endpoint by name, and
 * hands back a single field of the response payload or nothing. Every POST method wraps its work
 * in BeginRequest and EndRequest on the one RequestProtection held by the service, and sends that
 * object's Salt and Nonce as headers. GET methods leave that object alone, and loaded nodes and
 * values are keyed with this client's school and sheet before being returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Jalbebex.Everywhere.Core.Payloads;
using Jalbebex.Everywhere.Core.Payloads.Models;
using Jalbebex.Gizmo.Storage.Models;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Api;

namespace Jalbebex.Everywhere.Api {
    /// <summary>
    /// Sealed, so no subclass can change the fixed endpoint names or the begin, send, end sequence
    /// used by the mutating methods; authentication and transport stay in the base class.
    /// </summary>
    public sealed class EverywherePrivateService: AuthenticatedJalbebexService {
        /// <summary>
        /// One instance is shared by every POST method of this service. It is held open across each
        /// awaited call, from BeginRequest to EndRequest.
        /// </summary>
        private readonly RequestProtection requestProtection;

        /// <summary>
        /// Forwards the address, school state and number, account id and password derivation
        /// settings unchanged to the base class, and keeps only the request protection object. What
        /// happens to the password, its salt, PRF name and iteration count is up to the base class.
        /// </summary>
        public EverywherePrivateService(
            string baseUrl,
            string schoolState,
            string schoolNumber,
            Guid accountId,
            SecureString password,
            byte[] passwordSalt,
            string passwordPrf,
            int passwordIterationCount,
            RequestProtection requestProtection
        ) : base(
            baseUrl,
            schoolState,
            schoolNumber,
            accountId,
            password,
            passwordSalt,
            passwordPrf,
            passwordIterationCount
        ) {
            this.requestProtection = requestProtection;
        }

        /// <summary>
        /// Posts the sheet name to CreateSheet and returns the id the server assigns. The create,
        /// rename, delete and save methods below all follow this begin, build headers, send, end
        /// sequence.
        /// </summary>
        public async Task<Guid> CreateSheetAsync(string sheetName) {
            try {
                // BeginRequest sits inside the try, so the finally pairs it with EndRequest in
                // every outcome: normal completion, an exception from the server call, or an
                // exception from BeginRequest itself.
                this.requestProtection.BeginRequest();
                var payload = new CreateSheetRequestPayload { SheetName = sheetName };
                // Salt and Nonce are read only after BeginRequest has run, so both headers carry
                // the values current for this request. Their ToString forms are sent as they are.
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                // ExecuteAsync yields a pair; the first element is discarded and only the response
                // payload is used. ConfigureAwait(false) lets the method continue on any thread
                // rather than on the caller's synchronization context.
                var (_, responsePayload) = await this.ExecuteAsync<CreateSheetRequestPayload, CreateSheetResponsePayload>(
                    HttpMethod.Post,
                    "CreateSheet",
                    payload,
                    headers
                ).ConfigureAwait(false);
                return responsePayload.SheetId;
            } finally {
                // Runs only once the awaited call has completed or faulted, so the protection
                // object stays in its begun state for the whole exchange.
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Same sequence as CreateSheetAsync, but it sends both category and name and returns the
        /// TemplateId from the response.
        /// </summary>
        public async Task<Guid> CreateTemplateAsync(string templateCategory, string templateName) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new CreateTemplateRequestPayload { TemplateCategory = templateCategory, TemplateName = templateName };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                var (_, responsePayload) = await this.ExecuteAsync<CreateTemplateRequestPayload, CreateTemplateResponsePayload>(
                    HttpMethod.Post,
                    "CreateTemplate",
                    payload,
                    headers
                ).ConfigureAwait(false);
                return responsePayload.TemplateId;
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// The student hash, year, month and subject travel in the POST body. The hash bytes are
        /// therefore not URL-encoded here, unlike in the GET methods that put a hash in the query
        /// string.
        /// </summary>
        public async Task<Guid> CreateSheetResultAsync(byte[] studentHash, int year, int month, string subject) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new CreateSheetResultRequestPayload {
                    StudentHash = studentHash,
                    Year = year,
                    Month = month,
                    Subject = subject
                };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                var (_, responsePayload) = await this.ExecuteAsync<CreateSheetResultRequestPayload, CreateSheetResultResponsePayload>(
                    HttpMethod.Post,
                    "CreateSheetResult",
                    payload,
                    headers
                ).ConfigureAwait(false);
                return responsePayload.SheetResultId;
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// The overload with one type argument returns no payload to this method. The caller gets
        /// only task completion, or whatever exception the awaited call raises.
        /// </summary>
        public async Task RenameSheetAsync(Guid sheetId, string newSheetName) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new RenameSheetRequestPayload { SheetId = sheetId, NewSheetName = newSheetName };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<RenameSheetRequestPayload>(
                    HttpMethod.Post,
                    "RenameSheet",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Same sequence as RenameSheetAsync, addressed by template id.
        /// </summary>
        public async Task RenameTemplateAsync(Guid templateId, string newTemplateName) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new RenameTemplateRequestPayload { TemplateId = templateId, NewTemplateName = newTemplateName };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<RenameTemplateRequestPayload>(
                    HttpMethod.Post,
                    "RenameTemplate",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Sends the sheet name along with the id. This method does not compare the two; it passes
        /// both to the server as given.
        /// </summary>
        public async Task DeleteSheetAsync(Guid sheetId, string sheetName) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new DeleteSheetRequestPayload { SheetId = sheetId, SheetName = sheetName };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<DeleteSheetRequestPayload>(
                    HttpMethod.Post,
                    "DeleteSheet",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Sends category and name along with the template id, unchecked, in the same sequence as
        /// the other deletes.
        /// </summary>
        public async Task DeleteTemplateAsync(Guid templateId, string templateCategory, string templateName) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new DeleteTemplateRequestPayload {
                    TemplateId = templateId,
                    TemplateCategory = templateCategory,
                    TemplateName = templateName
                };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<DeleteTemplateRequestPayload>(
                    HttpMethod.Post,
                    "DeleteTemplate",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Carries the full key of the result, meaning id, student hash, year, month and subject,
        /// in the body rather than the id alone.
        /// </summary>
        public async Task DeleteSheetResultAsync(Guid sheetResultId, byte[] studentHash, int year, int month, string subject) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new DeleteSheetResultRequestPayload {
                    SheetResultId = sheetResultId,
                    StudentHash = studentHash,
                    Year = year,
                    Month = month,
                    Subject = subject
                };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<DeleteSheetResultRequestPayload>(
                    HttpMethod.Post,
                    "DeleteSheetResult",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// A read-only listing sent as a GET with no parameters. It adds no requestSalt or
        /// requestNonce headers and never calls requestProtection. The payload's Sheets sequence is
        /// returned without copying.
        /// </summary>
        public async Task<IEnumerable<SheetDescription>> GetSheetListAsync() {
            var (_, responsePayload) = await this.ExecuteAsync<GetSheetListResponsePayload>(
                HttpMethod.Get,
                "GetSheetList"
            ).ConfigureAwait(false);
            return responsePayload.Sheets;
        }

        /// <summary>
        /// Same as GetSheetListAsync, for templates.
        /// </summary>
        public async Task<IEnumerable<TemplateDescription>> GetTemplateListAsync() {
            var (_, responsePayload) = await this.ExecuteAsync<GetTemplateListResponsePayload>(
                HttpMethod.Get,
                "GetTemplateList"
            ).ConfigureAwait(false);
            return responsePayload.Templates;
        }

        /// <summary>
        /// nameof(studentHash) makes the query key the literal text studentHash, so renaming the
        /// parameter would change the key the server receives. The raw hash bytes are URL-safe
        /// Base64 encoded so they can sit in a query string.
        /// </summary>
        public async Task<IEnumerable<SheetResultDescription>> GetSheetResultListAsync(byte[] studentHash) {
            var parameters = new Dictionary<string, string> {
                { nameof(studentHash), Base64.UrlEncode(studentHash) }
            };
            var (_, responsePayload) = await this.ExecuteAsync<GetSheetResultListResponsePayload>(
                HttpMethod.Get,
                "GetSheetResultList",
                parameters
            ).ConfigureAwait(false);
            return responsePayload.SheetResults;
        }

        public async Task<SheetNode[]> LoadAllSheetNodesAsync(Guid sheetId) {
            // Format N gives 32 hex digits with no hyphens or braces. For example,
            // 0f8fad5b-d9cb-469f-a165-70867728950e is sent as 0f8fad5bd9cb469fa16570867728950e.
            var parameters = new Dictionary<string, string> {
                { nameof(sheetId), sheetId.ToString("N") }
            };
            var (_, responsePayload) = await this.ExecuteAsync<LoadAllSheetNodesResponsePayload>(
                HttpMethod.Get,
                "LoadAllSheetNodes",
                parameters
            ).ConfigureAwait(false);
            // Each returned node is changed in place to take this client's school state and number
            // and the requested sheet id. ToArray forces the lazy Select to run at once, so every
            // node is filled in before the method returns. If the payload's SheetNodes is null,
            // Select throws ArgumentNullException.
            return responsePayload.SheetNodes.Select(node => {
                node.SchoolState = this.SchoolState;
                node.SchoolNumber = this.SchoolNumber;
                node.SheetId = sheetId;
                return node;
            }).ToArray();
        }

        /// <summary>
        /// Returns the template content bytes exactly as the response payload holds them, with no
        /// decoding here.
        /// </summary>
        public async Task<byte[]> LoadTemplateAsync(Guid templateId) {
            var parameters = new Dictionary<string, string> {
                { nameof(templateId), templateId.ToString("N") }
            };
            var (_, responsePayload) = await this.ExecuteAsync<LoadTemplateResponsePayload>(
                HttpMethod.Get,
                "LoadTemplate",
                parameters
            ).ConfigureAwait(false);
            return responsePayload.Content;
        }

        /// <summary>
        /// Same as LoadTemplateAsync, for a stored sheet result addressed by its id.
        /// </summary>
        public async Task<byte[]> LoadSheetResultAsync(Guid sheetResultId) {
            var parameters = new Dictionary<string, string> {
                { nameof(sheetResultId), sheetResultId.ToString("N") }
            };
            var (_, responsePayload) = await this.ExecuteAsync<LoadSheetResultResponsePayload>(
                HttpMethod.Get,
                "LoadSheetResult",
                parameters
            ).ConfigureAwait(false);
            return responsePayload.Content;
        }

        /// <summary>
        /// Uploads nodes for one sheet; the sheet id travels once at the top of the payload rather
        /// than on each node.
        /// </summary>
        public async Task SaveSheetNodesAsync(Guid sheetId, SheetNode[] sheetNodes) {
            try {
                this.requestProtection.BeginRequest();
                // Each node is copied into a new SheetNode with only NodeId, TypeId, ParentId,
                // Index and Content. This leaves out the school and sheet fields that
                // LoadAllSheetNodesAsync fills in, and the caller's objects stay unchanged. A null
                // sheetNodes makes Select throw ArgumentNullException inside the try, so
                // EndRequest still runs. An empty array sends an empty node list.
                var payload = new SaveSheetNodesRequestPayload {
                    SheetId = sheetId,
                    SheetNodes = sheetNodes.Select(sheetNode => new SheetNode { NodeId = sheetNode.NodeId, TypeId = sheetNode.TypeId, ParentId = sheetNode.ParentId, Index = sheetNode.Index, Content = sheetNode.Content }).ToArray()
                };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<SaveSheetNodesRequestPayload>(
                    HttpMethod.Post,
                    "SaveSheetNodes",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// The id array is placed in the payload as it is, without copying, in the usual begin,
        /// send, end sequence.
        /// </summary>
        public async Task DeleteSheetNodesAsync(Guid sheetId, Guid[] sheetNodeIds) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new DeleteSheetNodesRequestPayload { SheetId = sheetId, SheetNodeIds = sheetNodeIds };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<DeleteSheetNodesRequestPayload>(
                    HttpMethod.Post,
                    "DeleteSheetNodes",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Sends the full template content bytes for the given id, replacing nothing on the client
        /// side.
        /// </summary>
        public async Task SaveTemplateAsync(Guid templateId, byte[] content) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new SaveTemplateRequestPayload { TemplateId = templateId, Content = content };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<SaveTemplateRequestPayload>(
                    HttpMethod.Post,
                    "SaveTemplate",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        /// <summary>
        /// Same as SaveTemplateAsync, addressed by sheet result id.
        /// </summary>
        public async Task SaveSheetResultAsync(Guid sheetResultId, byte[] content) {
            try {
                this.requestProtection.BeginRequest();
                var payload = new SaveSheetResultRequestPayload { SheetResultId = sheetResultId, Content = content };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<SaveSheetResultRequestPayload>(
                    HttpMethod.Post,
                    "SaveSheetResult",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }

        public async Task<SheetValue[]> LoadAllSheetValuesAsync(Guid sheetId, byte[] studentHash) {
            // Both keys go in the query string: the sheet id in N format and the hash as URL-safe
            // Base64. Their names come from nameof, so they read sheetId and studentHash.
            var parameters = new Dictionary<string, string> {
                { nameof(sheetId), sheetId.ToString("N") },
                { nameof(studentHash), Base64.UrlEncode(studentHash) }
            };
            var (_, responsePayload) = await this.ExecuteAsync<LoadAllSheetValuesResponsePayload>(
                HttpMethod.Get,
                "LoadAllSheetValues",
                parameters
            ).ConfigureAwait(false);
            // Each value is changed in place to take this client's school state and number, the
            // requested sheet id and the very hash array passed in, so all returned values share
            // that one byte array. ToArray runs the assignments before returning.
            return responsePayload.SheetValues.Select(
                sheetValue => {
                    sheetValue.SchoolState = this.SchoolState;
                    sheetValue.SchoolNumber = this.SchoolNumber;
                    sheetValue.SheetId = sheetId;
                    sheetValue.StudentHash = studentHash;
                    return sheetValue;
                }
            ).ToArray();
        }

        /// <summary>
        /// Uploads values for one student on one sheet; both keys travel once at the top of the
        /// payload.
        /// </summary>
        public async Task SaveSheetValuesAsync(Guid sheetId, byte[] studentHash, SheetValue[] sheetValues) {
            try {
                this.requestProtection.BeginRequest();
                // Only NodeId and Content are copied into new SheetValue objects, so the per-value
                // school, sheet and hash fields set on loading are not sent. A null sheetValues
                // throws inside the try, and EndRequest still runs.
                var payload = new SaveSheetValuesRequestPayload {
                    SheetId = sheetId,
                    StudentHash = studentHash,
                    SheetValues = sheetValues.Select(sheetValue => new SheetValue { NodeId = sheetValue.NodeId, Content = sheetValue.Content }).ToArray()
                };
                var headers = new Dictionary<string, string> {
                    { "requestSalt", this.requestProtection.Salt.ToString() },
                    { "requestNonce", this.requestProtection.Nonce.ToString() }
                };
                await this.ExecuteAsync<SaveSheetValuesRequestPayload>(
                    HttpMethod.Post,
                    "SaveSheetValues",
                    payload,
                    headers
                ).ConfigureAwait(false);
            } finally {
                this.requestProtection.EndRequest();
            }
        }
    }
}
