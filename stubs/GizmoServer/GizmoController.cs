// Part of the stand-in for the cloud service "Gizmo": the checks every function runs before its work
// (timestamp, school, account, signature, account type, salt and nonce, payload).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;

using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Entities;
using Jalbebex.Gizmo.Storage.Models;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Extensions;
using Jalbebex.Gizmo.Web.Results.Errors;

namespace Jalbebex.Gizmo.Server
{
    public abstract class GizmoController : Controller
    {
        protected GizmoController(GizmoStorage storage)
        {
            Storage = storage;
        }

        protected GizmoStorage Storage { get; }

        /// <summary>Partition of the calling school: "State:Number".</summary>
        protected string PartitionKey { get; private set; }

        /// <summary>The calling account after <see cref="AuthenticateAsync"/>.</summary>
        protected Account Caller { get; private set; }

        /// <summary>Checks the timestamp and the school of an unsigned call.</summary>
        protected async Task<IActionResult> CheckSchoolAsync()
        {
            if (!Request.HasValidTimestamp())
                return new InvalidTimestampResult();

            var schoolState = Request.Query["schoolState"].ToString();
            var schoolNumber = Request.Query["schoolNumber"].ToString();
            if (schoolState.Length == 0 || schoolNumber.Length == 0)
                return new MissingParameterResult();
            if (!Entity.IsValidKey(schoolState) || !Entity.IsValidKey(schoolNumber))
                return new InvalidParameterResult();
            if (await GizmoStorage.RetrieveAsync<SchoolEntity>(Storage.Schools, schoolState, schoolNumber) == null)
                return new SchoolNotFoundResult();

            PartitionKey = GizmoStorage.PartitionKeyOf(schoolState, schoolNumber);
            return null;
        }

        /// <summary>
        /// Checks a signed call: the school, the account and its signature, the account's type against the minimum
        /// and, for a changing call, the request salt and a nonce above the last one.
        /// </summary>
        protected async Task<IActionResult> AuthenticateAsync(AccountType minimumType, bool isChangingCall)
        {
            var error = await CheckSchoolAsync();
            if (error != null)
                return error;

            var accountIdText = Request.Query["accountId"].ToString();
            if (accountIdText.Length == 0)
                return new MissingIdentityResult();
            if (!Guid.TryParseExact(accountIdText, "N", out var accountId))
                return new InvalidParameterResult();

            var entity = await GizmoStorage.RetrieveAsync<AccountEntity>(Storage.Accounts, PartitionKey, accountId.ToString("N"));
            if (entity == null)
                return new AccountNotFoundResult();
            var account = (Account)entity;

            var isValid = await Signature.IsValidAsync(Request, account.PasswordKey);
            if (isValid == null)
                return new MissingSignatureResult();
            if (isValid == false)
                return new InvalidSignatureResult();

            var type = account.Type ?? AccountType.None;
            if (type == AccountType.Blocked)
                return new AccountBlockedResult();
            if (type == AccountType.None && minimumType > AccountType.None)
                return new AccountTypeNotSetResult();
            if (type < minimumType)
                return new AccountTypeNotSufficientResult();

            if (isChangingCall)
            {
                if (!long.TryParse(Request.Query["requestSalt"], out var salt) || !long.TryParse(Request.Query["requestNonce"], out var nonce))
                    return new MissingSaltOrNonceResult();
                if (account.RequestSalt != salt || nonce <= (account.RequestNonce ?? long.MaxValue))
                    return new InvalidSaltOrNonceResult();

                account.RequestNonce = nonce;
                account.LastUsed = DateTime.UtcNow;
                if (!await TryReplaceAsync(Storage.Accounts, entity))
                    return new InvalidSaltOrNonceResult();
            }

            Caller = account;
            return null;
        }

        /// <summary>Reads the JSON payload of the request.</summary>
        protected async Task<(TPayload payload, IActionResult error)> ReadPayloadAsync<TPayload>()
            where TPayload : class, new()
        {
            if (Request.Body.CanSeek)
                Request.Body.Position = 0;
            string json;
            using (var reader = new StreamReader(Request.Body, Encoding.UTF8, false, 1024, true))
                json = await reader.ReadToEndAsync();

            if (!Payload.TryDeserialize<TPayload>(json, out var payload))
                return (null, new InvalidJsonContentResult());
            if (payload == null)
                return (null, new InvalidPayloadResult());
            return (payload, null);
        }

        /// <summary>Answers with the payload as JSON, written as the clients read it.</summary>
        protected IActionResult Respond(object payload)
        {
            return Content(JsonConvert.SerializeObject(payload), "application/json; charset=utf-8");
        }

        /// <summary>Reads a query parameter that holds a Guid.</summary>
        protected IActionResult ReadGuidParameter(string name, out Guid value)
        {
            value = Guid.Empty;
            var text = Request.Query[name].ToString();
            if (text.Length == 0)
                return new MissingParameterResult();
            return Guid.TryParse(text, out value) ? null : new InvalidParameterResult();
        }

        /// <summary>Reads a query parameter that holds URL safe Base64.</summary>
        protected IActionResult ReadBase64Parameter(string name, out byte[] value)
        {
            value = null;
            var text = Request.Query[name].ToString();
            if (text.Length == 0)
                return new MissingParameterResult();
            try
            {
                value = Base64.UrlDecode(text);
                return null;
            }
            catch (Exception e) when (e is FormatException || e is Framework.Exceptions.InvalidStateException)
            {
                return new InvalidParameterResult();
            }
        }

        /// <summary>Whether the caller may change or read an item owned by the given account.</summary>
        protected bool MayAccess(Guid? ownerAccountId)
        {
            return ownerAccountId == Caller.AccountId || Caller.Type >= AccountType.Extended;
        }

        /// <summary>Replaces a row that was read before; false if another request changed it in between.</summary>
        protected static async Task<bool> TryReplaceAsync(CloudTable table, ITableEntity entity)
        {
            try
            {
                await table.ExecuteAsync(TableOperation.Replace(entity));
                return true;
            }
            catch (StorageException e) when (e.RequestInformation.HttpStatusCode == (int)HttpStatusCode.PreconditionFailed)
            {
                return false;
            }
        }
    }
}
