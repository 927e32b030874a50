// Part of the stand-in for the cloud service "Gizmo": the Copernicus account functions that
// CopernicusPublicService, CopernicusLoginService and CopernicusPrivateService (007) call.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.WindowsAzure.Storage.Table;

using Jalbebex.Copernicus.Core.Payloads;
using Jalbebex.Copernicus.Core.Payloads.Models;
using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Entities;
using Jalbebex.Gizmo.Storage.Models;
using Jalbebex.Gizmo.Web.Results.Errors;

namespace Jalbebex.Gizmo.Server
{
    public sealed class CopernicusController : GizmoController
    {
        public CopernicusController(GizmoStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Creates an account. The first account of a school administers it; every later one waits for an
        /// administrator to set its type.
        /// </summary>
        [HttpPost("Register")]
        public async Task<IActionResult> Register()
        {
            var error = await CheckSchoolAsync();
            if (error != null)
                return error;
            var (payload, payloadError) = await ReadPayloadAsync<RegisterRequestPayload>();
            if (payloadError != null)
                return payloadError;
            if (!Entity.IsValidKey(payload.AccountName) || string.IsNullOrWhiteSpace(payload.DisplayName)
                || payload.PasswordKey == null || payload.PasswordKey.Length == 0 || payload.PasswordSalt == null || payload.PasswordSalt.Length == 0
                || string.IsNullOrEmpty(payload.PasswordPrf) || payload.PasswordIterationCount <= 0
                || payload.PublicKey == null || payload.PrivateKeyEncrypted == null)
                return new InvalidPayloadResult();

            var existing = await GizmoStorage.QueryAsync<AccountEntity>(Storage.Accounts, PartitionKey, GizmoStorage.DataRowsFrom, GizmoStorage.DataRowsTo);
            var account = new Account
            {
                SchoolState = Request.Query["schoolState"],
                SchoolNumber = Request.Query["schoolNumber"],
                AccountId = Guid.NewGuid(),
                AccountName = payload.AccountName,
                DisplayName = payload.DisplayName,
                PasswordKey = payload.PasswordKey,
                PasswordSalt = payload.PasswordSalt,
                PasswordPrf = payload.PasswordPrf,
                PasswordIterationCount = payload.PasswordIterationCount,
                PublicKey = payload.PublicKey,
                PrivateKeyEncrypted = payload.PrivateKeyEncrypted,
                Type = existing.Count == 0 ? AccountType.Administrator : AccountType.None,
                Created = DateTime.UtcNow
            };
            var index = new AccountIndex { SchoolState = account.SchoolState, SchoolNumber = account.SchoolNumber, AccountId = account.AccountId, AccountName = account.AccountName };

            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.Accounts, TableOperation.Insert(new AccountEntity(account)), TableOperation.Insert(new AccountIndexEntity(index))))
                return new UserNameAlreadyTakenResult();

            return Respond(new RegisterResponsePayload { AccountId = account.AccountId.Value });
        }

        /// <summary>Returns what a client needs to derive the account's key; no account id if the name is unknown.</summary>
        [HttpGet("RequestLogin")]
        public async Task<IActionResult> RequestLogin()
        {
            var error = await CheckSchoolAsync();
            if (error != null)
                return error;
            var accountName = Request.Query["accountName"].ToString();
            if (accountName.Length == 0)
                return new MissingParameterResult();

            var response = new RequestLoginResponsePayload();
            var index = Entity.IsValidKey(accountName)
                ? await GizmoStorage.RetrieveAsync<AccountIndexEntity>(Storage.Accounts, PartitionKey, string.Concat(Entity.Index, accountName))
                : null;
            var entity = index == null ? null : await GizmoStorage.RetrieveAsync<AccountEntity>(Storage.Accounts, PartitionKey, $"{((AccountIndex)index).AccountId:N}");
            if (entity != null)
            {
                var account = (Account)entity;
                response.AccountId = account.AccountId;
                response.PasswordSalt = account.PasswordSalt;
                response.PasswordPrf = account.PasswordPrf;
                response.PasswordIterationCount = account.PasswordIterationCount ?? 0;
            }
            return Respond(response);
        }

        /// <summary>Starts a session: a new request salt, the nonce back at 0.</summary>
        [HttpPost("Login")]
        public async Task<IActionResult> Login()
        {
            var error = await AuthenticateAsync(AccountType.None, false);
            if (error != null)
                return error;
            var (payload, payloadError) = await ReadPayloadAsync<LoginRequestPayload>();
            if (payloadError != null)
                return payloadError;

            var entity = await GizmoStorage.RetrieveAsync<AccountEntity>(Storage.Accounts, PartitionKey, $"{Caller.AccountId:N}");
            var account = (Account)entity;
            account.RequestSalt = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(8), 0) & long.MaxValue;
            account.RequestNonce = 0;
            account.FirstUsed = account.FirstUsed ?? DateTime.UtcNow;
            account.LastUsed = DateTime.UtcNow;
            await Storage.Accounts.ExecuteAsync(TableOperation.Replace(entity));

            return Respond(new LoginResponsePayload { AccountType = account.Type ?? AccountType.None, RequestSalt = account.RequestSalt.Value });
        }

        [HttpGet("GetAccountList")]
        public async Task<IActionResult> GetAccountList()
        {
            var error = await AuthenticateAsync(AccountType.Administrator, false);
            if (error != null)
                return error;

            var accounts = await GizmoStorage.QueryAsync<AccountEntity>(Storage.Accounts, PartitionKey, GizmoStorage.DataRowsFrom, GizmoStorage.DataRowsTo);
            return Respond(new GetAccountListResponsePayload
            {
                Accounts = accounts.Select(e => (Account)e).Select(a => new AccountDescription { AccountId = a.AccountId.Value, DisplayName = a.DisplayName, AccountType = a.Type ?? AccountType.None }).ToList()
            });
        }

        /// <summary>Sets an account's type; no one grants more than their own.</summary>
        [HttpPost("SetAccountType")]
        public async Task<IActionResult> SetAccountType()
        {
            var error = await AuthenticateAsync(AccountType.Administrator, true);
            if (error != null)
                return error;
            var (payload, payloadError) = await ReadPayloadAsync<SetAccountTypeRequestPayload>();
            if (payloadError != null)
                return payloadError;
            if (!Enum.IsDefined(payload.NewAccountType))
                return new InvalidPayloadResult();
            if (payload.NewAccountType > Caller.Type)
                return new AccountTypeNotSufficientResult();

            var entity = await GizmoStorage.RetrieveAsync<AccountEntity>(Storage.Accounts, PartitionKey, $"{payload.AccountId:N}");
            if (entity == null)
                return new AccountNotFoundResult();
            ((Account)entity).Type = payload.NewAccountType;
            await Storage.Accounts.ExecuteAsync(TableOperation.Replace(entity));
            return Ok();
        }

        [HttpPost("DeleteAccount")]
        public async Task<IActionResult> DeleteAccount()
        {
            var error = await AuthenticateAsync(AccountType.Administrator, true);
            if (error != null)
                return error;
            var (payload, payloadError) = await ReadPayloadAsync<DeleteAccountRequestPayload>();
            if (payloadError != null)
                return payloadError;

            var entity = await GizmoStorage.RetrieveAsync<AccountEntity>(Storage.Accounts, PartitionKey, $"{payload.AccountId:N}");
            if (entity == null)
                return new AccountNotFoundResult();
            var index = await GizmoStorage.RetrieveAsync<AccountIndexEntity>(Storage.Accounts, PartitionKey, string.Concat(Entity.Index, ((Account)entity).AccountName));
            await GizmoStorage.DeleteAsync(Storage.Accounts, entity);
            await GizmoStorage.DeleteAsync(Storage.Accounts, index);
            return Ok();
        }
    }
}
