using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Jalbebex.Copernicus.Core.Payloads;
using Jalbebex.Gizmo.Web.Api;
using Jalbebex.Gizmo.Security.Crypto;
using Jalbebex.Gizmo.Security.Extensions;

namespace Jalbebex.Copernicus.Api
{
    /// <summary>
    /// Provides services for calling the Public-API.
    /// </summary>
    public sealed class CopernicusPublicService : JalbebexService
    {
        #region Instance Constructors

        /// <summary>
        /// Initializes a new <see cref="CopernicusPublicService"/> instance.
        /// </summary>
        /// <param name="baseUrl">The base URL of the REST-API.</param>
        /// <param name="schoolState">The state ID of the school in which the API is called.</param>
        /// <param name="schoolNumber">The number of the school in which the API is called.</param>
        public CopernicusPublicService(string baseUrl, string schoolState, string schoolNumber) : base(baseUrl, schoolState, schoolNumber)
        {
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Registers an account.
        /// </summary>
        /// <param name="accountName">The name of the account.</param>
        /// <param name="password">The password of the account.</param>
        /// <param name="displayName">The display name of the account.</param>
        /// <returns>A <see cref="Task{Guid}"/> representing the asynchronous operation which registers the account.</returns>
        public async Task<Guid> RegisterAsync(string accountName, SecureString password, string displayName)
        {
            // Hash password
            (byte[] passwordKey, byte[] passwordSalt, string passwordPrf, int passwordIterationCount) = Pbkdf2.DeriveKey(password);

            // Generate key pair
            (byte[] publicKeyBlob, byte[] privateKeyBlob) = Ecc.GenerateKeyPair();

            // Encrypt private key using the hash of the password
            byte[] privateKeyEncrypted;
            // The plain password bytes are cleared in the finally block, even when hashing or
            // encryption throws.
            byte[] passwordBytes = password.GetByteArray();
            try
            {
                // The AES key is the SHA-256 of the password, which is separate from the PBKDF2
                // key that goes into the request. This 32-byte hash is never sent.
                byte[] passwordHash = Sha.Generate256(passwordBytes);
                try
                {
                    byte[] initializationVector, privateKeyEncryptedRaw;
                    Aes.Encrypt(privateKeyBlob, passwordHash, out initializationVector, out privateKeyEncryptedRaw);
                    // Stored as the IV followed by the ciphertext. Decryption has to split off the
                    // IV by its length first.
                    privateKeyEncrypted = initializationVector.Concat(privateKeyEncryptedRaw).ToArray();
                }
                finally
                {
                    // The derived AES key is cleared as soon as encryption is done.
                    Array.Clear(passwordHash, 0, passwordHash.Length);
                }
            }
            finally
            {
                Array.Clear(passwordBytes, 0, passwordBytes.Length);
            }

            RegisterRequestPayload requestPayload = new RegisterRequestPayload
            {
                AccountName = accountName,
                DisplayName = displayName,
                PasswordKey = passwordKey,
                PasswordSalt = passwordSalt,
                PasswordPrf = passwordPrf,
                PasswordIterationCount = passwordIterationCount,
                PublicKey = publicKeyBlob,
                PrivateKeyEncrypted = privateKeyEncrypted
            };
            // Only the response payload (Item2) is used.
            RegisterResponsePayload responsePayload = (await base.ExecuteAsync<RegisterRequestPayload, RegisterResponsePayload>(HttpMethod.Post, "Register", requestPayload).ConfigureAwait(false)).Item2;
            return responsePayload.AccountId;
        }

        /// <summary>
        /// Requests login information of a specific account.
        /// </summary>
        /// <param name="accountName">The name of the account.</param>
        /// <returns>A <see cref="Task{LoginPayload}"/> representing the asynchronous operation to request the login information.</returns>
        public async Task<(Guid? accountId, string passwordPrf, Byte[] passwordSalt, int passwordIterationCount)> RequestLoginAsync(string accountName)
        {
            // The query key comes from nameof, so renaming the parameter changes the key sent. The
            // value is URL-escaped.
            Dictionary<string, string> urlParams = new Dictionary<string, string> { { nameof(accountName), Uri.EscapeDataString(accountName) } };
            RequestLoginResponsePayload responsePayload = (await base.ExecuteAsync<RequestLoginResponsePayload>(HttpMethod.Get, "RequestLogin", urlParams)).Item2;
            // The PRF, salt and iteration count let the caller rerun PBKDF2 with the parameters
            // used at registration. AccountId may be null.
            return (responsePayload.AccountId, responsePayload.PasswordPrf, responsePayload.PasswordSalt, responsePayload.PasswordIterationCount);
        }

        #endregion
    }
}
