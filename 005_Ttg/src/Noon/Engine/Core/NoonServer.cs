/*
 * Client for a remote service reached by HTTP POST: every operation puts a "Command" name and its
 * arguments into a NameValueCollection, signs it, and sends it as a multipart/form-data body to
 * one server address. Each public ...Async method only runs the private method of the same name on
 * the thread pool; that private method builds the parameters, calls AddValidatiosParameters,
 * passes them to SendDataAsync, and turns the raw reply bytes into a NoonServerResponse.
 * SendDataAsync retries SendDataWorkaroundAsync on keep-alive failures, and
 * SendDataWorkaroundAsync performs the actual request with optional upload and download progress.
 * Web and I/O failures come back as responses built by CreateExceptionResponse rather than as
 * thrown exceptions, and a reply that cannot be parsed becomes NoonServerResponseCode.BadResponse.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Exceptions;
using Newtonsoft.Json;

namespace Jalbebex.Ttg.Noon.Engine.Core {
    /// <summary>
    /// The class keeps no instance fields. Everything a call needs lives in its own parameter
    /// collection and request, and the server address is looked up again for each request.
    /// </summary>
    public sealed class NoonServer {
        /// <summary>Der Schlüssel der Adresse des Teamwork-Servers in der AppConfig.</summary>
        public const string ServerAddressKey = "Noon.ServerAddress";
        /// <summary>
        /// Used whenever the configured value under ServerAddressKey is missing, empty or only
        /// whitespace.
        /// </summary>
        private const string DefaultServerAddress = "https://service.example/ttg/Noon/Noon.php";
        private const string ServerAddressDebug = "https://service.example/ttg/Noon/NoonDebug.php";

        /// <summary>
        /// Read from AppConfig on every access, so a changed setting applies to the next request
        /// without creating a new object. A configured value that is not a string becomes null
        /// through the "as" cast and also falls back to the default.
        /// </summary>
        private static string ServerAddress {
            get {
                string address = AppConfig.GetValue(ServerAddressKey) as string;
                return string.IsNullOrWhiteSpace(address) ? DefaultServerAddress : address;
            }
        }

        /// <summary>
        /// Task.Run with an async lambda returns a task that completes when the inner task
        /// completes, so awaiting it yields the NoonServerResponse itself, not a nested task. The
        /// synchronous parts of the exchange also run on the thread pool rather than on the calling
        /// thread: building the body, reading files, stream reads and writes, and retry waits.
        /// </summary>
        public Task<NoonServerResponse<bool>> IsServiceAvailableAsync() {
            return Task.Run(() => IsServiceAvailable());
        }

        public Task<NoonServerResponse<Version>> GetMinimumRequiredVersionAsync() {
            return Task.Run(() => GetMinimumRequiredVersion());
        }

        public Task<NoonServerResponse<Version>> GetMaximumAllowedVersionAsync() {
            return Task.Run(() => GetMaximumAllowedVersion());
        }

        public Task<NoonServerResponse<bool>> UnlockSchoolAsync(string schoolNumber, string registrationKey, string adminPassword) {
            return Task.Run(() => UnlockSchool(schoolNumber, registrationKey, adminPassword));
        }

        public Task<NoonServerResponse<Tuple<bool, bool>>> HasLicenseAsync(string schoolNumber, string registrationKey, bool isActiveSubscription) {
            return Task.Run(() => HasLicense(schoolNumber, registrationKey, isActiveSubscription));
        }

        public Task<NoonServerResponse<bool>> IsSchoolUnlockedAsync(string schoolNumber, string registrationKey) {
            return Task.Run(() => IsSchoolUnlocked(schoolNumber, registrationKey));
        }

        public Task<NoonServerResponse<bool>> CreateAccountAsync(string schoolNumber, string registrationKey, string accountName, byte[] publicKey) {
            return Task.Run(() => CreateAccount(schoolNumber, registrationKey, accountName, publicKey));
        }

        public Task<NoonServerResponse<bool>> IsValidPublicKeyAsync(string schoolNumber, string registrationKey, byte[] publicKey) {
            return Task.Run(() => IsValidPublicKey(schoolNumber, registrationKey, publicKey));
        }

        public Task<NoonServerResponse<bool>> IsValidAdminPasswordAsync(string schoolNumber, string registrationKey, SecureString adminPassword) {
            return Task.Run(() => IsValidAdminPassword(schoolNumber, registrationKey, adminPassword));
        }


        public Task<NoonServerResponse<bool>> DeleteAccountAsync(string schoolNumber, string registrationKey, byte[] publicKey, SecureString adminPassword) {
            return Task.Run(() => DeleteAccount(schoolNumber, registrationKey, publicKey, adminPassword));
        }

        public Task<NoonServerResponse<bool>> RegisterSchoolAsync(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            return Task.Run(() => RegisterSchool(schoolNumber, registrationKey, jalbebexPassword));
        }

        public Task<NoonServerResponse<bool>> UnregisterSchoolAsync(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            return Task.Run(() => UnregisterSchool(schoolNumber, registrationKey, jalbebexPassword));
        }

        public Task<NoonServerResponse<bool>> ResetAdminPasswordAsync(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            return Task.Run(() => ResetAdminPassword(schoolNumber, registrationKey, jalbebexPassword));
        }

        public Task<NoonServerResponse<string>> GetAllLicensesAsync(SecureString jalbebexPassword) {
            return Task.Run(() => GetAllLicenses(jalbebexPassword));
        }

        public Task<NoonServerResponse<bool>> ChangeAdminPasswordAsync(string schoolNumber, string registrationKey, SecureString oldAdminPassword, SecureString newAdminPassword) {
            return Task.Run(() => ChangeAdminPassword(schoolNumber, registrationKey, oldAdminPassword, newAdminPassword));
        }

        public Task<NoonServerResponse<IDictionary<string, string>>> GetAccountsAsync(string schoolNumber, string registrationKey) {
            return Task.Run(() => GetAccounts(schoolNumber, registrationKey));
        }

        /// <summary>
        /// The progress callback passed here receives upload percentages for the request body,
        /// including the file.
        /// </summary>
        public Task<NoonServerResponse<bool>> UploadFileAsync(string schoolNumber, string registrationKey, byte[] sourcePublicKey, IEnumerable<KeyValuePair<byte[], byte[]>> targetPublicAndSessionKeys, string path, IProgress<int> progress) {
            return Task.Run(() => UploadFile(schoolNumber, registrationKey, sourcePublicKey, targetPublicAndSessionKeys, path, progress));
        }

        public Task<NoonServerResponse<int>> GetFileCountAsync(string schoolNumber, string registrationKey, byte[] publicKey) {
            return Task.Run(() => GetFileCount(schoolNumber, registrationKey, publicKey));
        }

        /// <summary>
        /// The progress callback passed here receives download percentages for the reply, or -1
        /// when the server sends no length.
        /// </summary>
        public Task<NoonServerResponse<IDictionary<string, byte[][]>>> DownloadFirstFileAsync(string schoolNumber, string registrationKey, byte[] publicKey, IProgress<int> progress) {
            return Task.Run(() => DownloadFirstFile(schoolNumber, registrationKey, publicKey, progress));
        }

        private async Task<NoonServerResponse<bool>> IsServiceAvailable() {
            NameValueCollection parameters = new NameValueCollection { { "Command", "IsServiceAvailable" } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                // The reply is decoded as ASCII and checked with bool.TryParse, which ignores
                // letter case, so "true" and "True" both succeed. Any other text, including an
                // empty reply, becomes BadResponse rather than an exception.
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                // Only WebException and IOException are converted into a response here. Any other
                // exception propagates out of the returned task.
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<Version>> GetMinimumRequiredVersion() {
            NameValueCollection parameters = new NameValueCollection { { "Command", "GetMinimumRequiredVersion" } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return Version.TryParse(Encoding.ASCII.GetString(data), out Version result) ? new NoonServerResponse<Version>(result) : new NoonServerResponse<Version>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<Version>(exception);
            }
        }

        private async Task<NoonServerResponse<Version>> GetMaximumAllowedVersion() {
            NameValueCollection parameters = new NameValueCollection { { "Command", "GetMaximumAllowedVersion" } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                // Parsed with the same Version rules as GetMinimumRequiredVersion, so a
                // one-component reply also counts as BadResponse.
                return Version.TryParse(Encoding.ASCII.GetString(data), out Version result) ? new NoonServerResponse<Version>(result) : new NoonServerResponse<Version>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<Version>(exception);
            }
        }

        /// <summary>
        /// The admin password arrives here as a plain string, unlike the SecureString parameters of
        /// the other password methods. It is placed in the form unchanged.
        /// </summary>
        private async Task<NoonServerResponse<bool>> UnlockSchool(string schoolNumber, string registrationKey, string adminPassword) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "UnlockSchool" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "AdminPassword", adminPassword } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<Tuple<bool, bool>>> HasLicense(string schoolNumber, string registrationKey, bool isActiveSubscription) {
            // Without an active subscription the server is not contacted and both flags are false.
            // Callers cannot tell this case from a server reply of two "False" lines.
            if (!isActiveSubscription)
                return new NoonServerResponse<Tuple<bool, bool>>(Tuple.Create(false, false));

            NameValueCollection parameters = new NameValueCollection { { "Command", "HasLicense" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                // Splitting on CR and LF with empty entries removed accepts "\r\n", "\n" or "\r"
                // line endings and skips blank lines. For example, "True\r\nFalse\r\n" gives
                // ["True", "False"].
                string[] response = Encoding.ASCII.GetString(data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly two non-empty lines are required. A single line or any extra line makes
                // the whole reply BadResponse.
                if (response.Length != 2)
                    return new NoonServerResponse<Tuple<bool, bool>>(NoonServerResponseCode.BadResponse);

                // The first line becomes Item1 (valid license) and the second becomes Item2
                // (license present); for the example above the result is (true, false). If either
                // line fails to parse, no partial result is returned.
                return bool.TryParse(response[0], out bool hasValidLicense) && bool.TryParse(response[1], out bool hasLicense) ? new NoonServerResponse<Tuple<bool, bool>>(Tuple.Create(hasValidLicense, hasLicense)) : new NoonServerResponse<Tuple<bool, bool>>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<Tuple<bool, bool>>(exception);
            }
        }

        /// <summary>
        /// The reply is read with the same single-boolean rule as IsServiceAvailable.
        /// </summary>
        private async Task<NoonServerResponse<bool>> IsSchoolUnlocked(string schoolNumber, string registrationKey) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "IsSchoolUnlocked" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> CreateAccount(string schoolNumber, string registrationKey, string accountName, byte[] publicKey) {
            // The account name is sent as Base64 of its UTF-8 bytes so that non-ASCII characters
            // pass through the form unchanged; GetAccounts reverses this encoding when reading
            // names back. The key bytes are Base64-encoded as well.
            NameValueCollection parameters = new NameValueCollection { { "Command", "CreateAccount" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "AccountName", Convert.ToBase64String(Encoding.UTF8.GetBytes(accountName)) }, { "PublicKey", Convert.ToBase64String(publicKey) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> IsValidPublicKey(string schoolNumber, string registrationKey, byte[] publicKey) {
            // The public key travels as Base64 text, the same form CreateAccount used when
            // registering it.
            NameValueCollection parameters = new NameValueCollection { { "Command", "IsValidPublicKey" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "PublicKey", Convert.ToBase64String(publicKey) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> IsValidAdminPassword(string schoolNumber, string registrationKey, SecureString adminPassword) {
            // The SecureString becomes a plain string because the form carries only strings. The
            // plain value is then also part of the text hashed in AddValidatiosParameters.
            NameValueCollection parameters = new NameValueCollection { { "Command", "IsValidAdminPassword" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "AdminPassword", ConvertToUnsecureString(adminPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> DeleteAccount(string schoolNumber, string registrationKey, byte[] publicKey, SecureString adminPassword) {
            // Both the key that identifies the account and the admin password are sent, and both
            // enter the signature like every other parameter.
            NameValueCollection parameters = new NameValueCollection { { "Command", "DeleteAccount" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "PublicKey", Convert.ToBase64String(publicKey) }, { "AdminPassword", ConvertToUnsecureString(adminPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> RegisterSchool(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            // RegisterSchool, UnregisterSchool and ResetAdminPassword send the same set of fields
            // and differ only in the Command value.
            NameValueCollection parameters = new NameValueCollection { { "Command", "RegisterSchool" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "JalbebexPassword", ConvertToUnsecureString(jalbebexPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> UnregisterSchool(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "UnregisterSchool" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "JalbebexPassword", ConvertToUnsecureString(jalbebexPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> ResetAdminPassword(string schoolNumber, string registrationKey, SecureString jalbebexPassword) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "ResetAdminPassword" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "JalbebexPassword", ConvertToUnsecureString(jalbebexPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<string>> GetAllLicenses(SecureString jalbebexPassword) {
            // This is the only command that sends no school number or registration key.
            NameValueCollection parameters = new NameValueCollection { { "Command", "GetAllLicenses" }, { "JalbebexPassword", ConvertToUnsecureString(jalbebexPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                // The reply is returned as ASCII text without any parsing, so this method never
                // yields BadResponse; any body, even an empty one, counts as a result.
                return new NoonServerResponse<string>(Encoding.ASCII.GetString(data));
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<string>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> ChangeAdminPassword(string schoolNumber, string registrationKey, SecureString oldAdminPassword, SecureString newAdminPassword) {
            // Both passwords are converted and sent in one request. Their position in the
            // collection fixes their position in the signed text, old before new.
            NameValueCollection parameters = new NameValueCollection { { "Command", "ChangeAdminPassword" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "OldAdminPassword", ConvertToUnsecureString(oldAdminPassword) }, { "NewAdminPassword", ConvertToUnsecureString(newAdminPassword) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<IDictionary<string, string>>> GetAccounts(string schoolNumber, string registrationKey) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "GetAccounts" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                string response = Encoding.ASCII.GetString(data);
                // The body is Base64 text; its decoded bytes are read as ASCII JSON.
                response = Encoding.ASCII.GetString(Convert.FromBase64String(response));
                // An empty result arrives as the JSON array "[]", which would not deserialize into
                // a dictionary. It is therefore matched as text and mapped to an empty dictionary.
                if (response == "[]")
                    return new NoonServerResponse<IDictionary<string, string>>(new Dictionary<string, string>());

                try {
                    // Otherwise the JSON must be an object of string pairs. Keys are kept as sent,
                    // and each value is Base64 of UTF-8 text; for example {"a":"SGFsbG8="} gives a
                    // → "Hallo".
                    return new NoonServerResponse<IDictionary<string, string>>(JsonConvert.DeserializeObject<IDictionary<string, string>>(response).ToDictionary(p => p.Key, p => { return Encoding.UTF8.GetString(Convert.FromBase64String(p.Value)); }));
                }
                catch (Exception exception) when (exception is ArgumentException || exception is JsonException) {
                    return new NoonServerResponse<IDictionary<string, string>>(NoonServerResponseCode.BadResponse);
                }
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<IDictionary<string, string>>(exception);
            }
        }

        private async Task<NoonServerResponse<bool>> UploadFile(string schoolNumber, string registrationKey, byte[] sourcePublicKey, IEnumerable<KeyValuePair<byte[], byte[]>> targetPublicAndSessionKeys, string path, IProgress<int> progress) {
            // Each target pair maps a recipient public key to its session key; both are
            // Base64-encoded and serialized as one JSON object. Two pairs with the same public key
            // make ToDictionary throw ArgumentException, which leaves the returned task because
            // only web and I/O errors are caught.
            string keysJson = JsonConvert.SerializeObject(targetPublicAndSessionKeys.ToDictionary(t => { return Convert.ToBase64String(t.Key); }, t => { return Convert.ToBase64String(t.Value); }));

            // The JSON is Base64-encoded once more so it travels as one plain form value. ASCII
            // encoding is enough because the serialized Base64 strings and the JSON punctuation
            // are all ASCII.
            NameValueCollection parameters = new NameValueCollection { { "Command", "UploadFile" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "SourcePublicKey", Convert.ToBase64String(sourcePublicKey) }, { "TargetPublicAndSessionKeys", Convert.ToBase64String(Encoding.ASCII.GetBytes(keysJson)) } };
            AddValidatiosParameters(parameters);
            try {
                // The file at path is sent as the only file part, and progress receives upload
                // percentages. No download progress is reported for the short reply.
                byte[] data = await SendDataAsync(parameters, progress, null, path);
                return bool.TryParse(Encoding.ASCII.GetString(data), out bool result) ? new NoonServerResponse<bool>(result) : new NoonServerResponse<bool>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<bool>(exception);
            }
        }

        private async Task<NoonServerResponse<int>> GetFileCount(string schoolNumber, string registrationKey, byte[] publicKey) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "GetFileCount" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "PublicKey", Convert.ToBase64String(publicKey) } };
            AddValidatiosParameters(parameters);
            try {
                byte[] data = await SendDataAsync(parameters);
                // A reply such as "12" parses to 12. A decimal like "12.0", or an empty body,
                // fails int.TryParse and yields BadResponse.
                return int.TryParse(Encoding.ASCII.GetString(data), out int result) ? new NoonServerResponse<int>(result) : new NoonServerResponse<int>(NoonServerResponseCode.BadResponse);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<int>(exception);
            }
        }

        private async Task<NoonServerResponse<IDictionary<string, byte[][]>>> DownloadFirstFile(string schoolNumber, string registrationKey, byte[] publicKey, IProgress<int> progress) {
            NameValueCollection parameters = new NameValueCollection { { "Command", "DownloadFirstFile" }, { "SchoolNumber", schoolNumber }, { "RegistrationKey", registrationKey }, { "PublicKey", Convert.ToBase64String(publicKey) } };
            AddValidatiosParameters(parameters);
            try {
                // Here progress is passed as the response callback, so it tracks the download of
                // the reply body instead of the upload.
                byte[] data = await SendDataAsync(parameters, null, progress);
                string response = Encoding.ASCII.GetString(data);
                // The body is Base64 text; its decoded bytes are read as ASCII JSON, as in
                // GetAccounts.
                response = Encoding.ASCII.GetString(Convert.FromBase64String(response));
                // The "[]" text again marks an empty result and yields an empty dictionary.
                if (response == "[]")
                    return new NoonServerResponse<IDictionary<string, byte[][]>>(new Dictionary<string, byte[][]>());

                try {
                    // Each entry's value must be an array of at least four Base64 strings; only
                    // the first four are decoded, in order. For example
                    // {"f":["QQ==","Qg==","Qw==","RA=="]} yields one entry holding four one-byte
                    // arrays.
                    return new NoonServerResponse<IDictionary<string, byte[][]>>(JsonConvert.DeserializeObject<IDictionary<string, string[]>>(response).ToDictionary(p => { return p.Key; }, p => { return new[] { Convert.FromBase64String(p.Value[0]), Convert.FromBase64String(p.Value[1]), Convert.FromBase64String(p.Value[2]), Convert.FromBase64String(p.Value[3]) }; }));
                }
                catch (Exception exception) when (exception is ArgumentException || exception is JsonException) {
                    return new NoonServerResponse<IDictionary<string, byte[][]>>(NoonServerResponseCode.BadResponse);
                }
                catch (InvalidOperationException) {
                    return new NoonServerResponse<IDictionary<string, byte[][]>>(NoonServerResponseCode.BadResponse);
                }
            }
            catch (Exception exception) when (exception is WebException || exception is IOException) {
                return CreateExceptionResponse<IDictionary<string, byte[][]>>(exception);
            }
        }

        /// <summary>
        /// Retries only when the request fails with WebExceptionStatus.KeepAliveFailure; every
        /// other WebException, and any other exception type, goes straight to the caller. Because
        /// attempt runs from 0 to 3, there are at most four tries. Failures at attempts 0, 1 and 2
        /// wait 1, 2 and 3 seconds, and a fourth failure is rethrown, after about 6 seconds of
        /// waiting in all.
        /// </summary>
        private async Task<byte[]> SendDataAsync(NameValueCollection values, IProgress<int> requestProgressCallback = null, IProgress<int> responseProgressCallback = null, params string[] files) {
            int attempt = 0;
            while (true) {
                Stopwatch time = new Stopwatch();
                try {
                    time.Start();
                    byte[] result = await SendDataWorkaroundAsync(values, requestProgressCallback, responseProgressCallback, files);
                    time.Stop();
                    return result;
                }
                catch (WebException exception) {
                    time.Stop();
                    // A bare throw rethrows the same exception object. The caller's filters and
                    // CreateExceptionResponse therefore still see the original status and
                    // response.
                    if (exception.Status != WebExceptionStatus.KeepAliveFailure || attempt == 3)
                        throw;
                }
                ++attempt;
                // Thread.Sleep blocks the thread the call runs on for the whole wait, which grows
                // linearly with the attempt number.
                Thread.Sleep(attempt * 1000);
            }
        }

        /// <summary>
        /// Builds the whole request body in memory before opening the request stream, because the
        /// exact content length has to be set first.
        /// </summary>
        private async Task<byte[]> SendDataWorkaroundAsync(NameValueCollection values, IProgress<int> requestProgressCallback = null, IProgress<int> responseProgressCallback = null, params string[] files) {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerAddress);
            request.Method = "POST";
            // With keep-alive switched off and HTTP/1.0, each request opens and closes its own
            // connection.
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            // The boundary is a run of hyphens followed by the current tick count in lowercase
            // hex, so it changes from one request to the next.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            // The Content-Type header names the bare boundary, while delimiter lines in the body
            // need two extra leading hyphens. That is why the variable is extended only after the
            // header is set. The closing delimiter later appends "--" once more.
            boundary = "--" + boundary;
            using (MemoryStream requestBuffer = new MemoryStream()) {
                if (values != null && values.Count > 0) {
                    // Each field becomes one part: a delimiter line, a Content-Disposition header
                    // with the field name, a blank line, then the value and a line break. Headers
                    // are ASCII and values are UTF-8.
                    foreach (string key in values.Keys) {
                        byte[] buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        requestBuffer.Write(buffer, 0, buffer.Length);
                        buffer = Encoding.ASCII.GetBytes($"Content-Disposition: form-data; name=\"{key}\"\r\n\r\n");
                        requestBuffer.Write(buffer, 0, buffer.Length);
                        // The NameValueCollection indexer returns all values stored under a key
                        // joined by commas, so a name added twice is sent as one combined field.
                        string postData = values[key] + Environment.NewLine;
                        buffer = Encoding.UTF8.GetBytes(postData);
                        requestBuffer.Write(buffer, 0, buffer.Length);
                    }
                }

                if (files != null) {
                    foreach (string fileName in files) {
                        byte[] buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        requestBuffer.Write(buffer, 0, buffer.Length);

                        // Every file is sent under the form name "file", with only the last path
                        // segment as its filename. The directories of the local path are not
                        // transmitted.
                        buffer = Encoding.UTF8.GetBytes($"Content-Disposition: form-data; name=\"{"file"}\"; filename=\"{Path.GetFileName(fileName)}\"\r\n");
                        requestBuffer.Write(buffer, 0, buffer.Length);

                        buffer = Encoding.ASCII.GetBytes($"Content-Type: {"application/octet-stream"}\r\n\r\n");
                        requestBuffer.Write(buffer, 0, buffer.Length);

                        // The whole file is read into memory and copied into the buffer. The
                        // request therefore needs memory for the file plus the encoded fields.
                        byte[] fileContent = File.ReadAllBytes(fileName);
                        requestBuffer.Write(fileContent, 0, fileContent.Length);

                        buffer = Encoding.ASCII.GetBytes(Environment.NewLine);
                        requestBuffer.Write(buffer, 0, buffer.Length);
                    }
                }

                // The closing delimiter ends the body, with no line break after it.
                byte[] boundaryBytes = Encoding.ASCII.GetBytes(boundary + "--");
                requestBuffer.Write(boundaryBytes, 0, boundaryBytes.Length);

                byte[] requestData = requestBuffer.ToArray();
                // ContentLength must be set before GetRequestStreamAsync. It is the exact byte
                // count of the assembled buffer.
                request.ContentLength = requestData.Length;

                using (Stream requestStream = await request.GetRequestStreamAsync()) {
                    int chunkSize = 4096;
                    int sizeUploaded = 0;
                    // Writes the body in 4 KB chunks, shrinking the last one to what remains, so
                    // progress can be reported. For 10000 bytes the writes are 4096, 4096 and 1808
                    // bytes, and the reports are 40, 81 and 100.
                    while (sizeUploaded < requestData.Length) {
                        if (sizeUploaded + chunkSize > requestData.Length) {
                            chunkSize = requestData.Length - sizeUploaded;
                        }

                        requestStream.Write(requestData, sizeUploaded, chunkSize);
                        sizeUploaded += chunkSize;

                        if (requestProgressCallback != null) {
                            requestProgressCallback.Report(sizeUploaded * 100 / requestData.Length);
                        }
                    }
                }
            }

            // For an HTTP error status, GetResponseAsync throws a WebException that carries the
            // response, which CreateExceptionResponse later reads.
            using (WebResponse response = await request.GetResponseAsync()) {
                // ContentLength is -1 when the server sends no length, and the cast keeps that -1.
                int contentLength = (int)response.ContentLength;
                using (Stream stream = response.GetResponseStream()) {
                    // A missing response stream yields null instead of an empty array.
                    if (stream == null)
                        return null;

                    // Without a known length no percentage can be computed. The callback then gets
                    // -1 once as a marker and no further reports.
                    if (responseProgressCallback != null && contentLength <= 0) {
                        responseProgressCallback.Report(-1);
                    }

                    using (MemoryStream memoryStream = new MemoryStream()) {
                        byte[] buffer = new byte[4096];
                        int sizeReceived = 0;
                        int bytesRead;
                        // Reads until Read returns 0. With a known length of 8192 bytes and two
                        // full 4096-byte reads, the reports are 50 and then 100; shorter reads
                        // produce more, smaller steps.
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0) {
                            memoryStream.Write(buffer, 0, bytesRead);

                            sizeReceived += bytesRead;
                            if (responseProgressCallback != null && contentLength > 0) {
                                responseProgressCallback.Report(sizeReceived * 100 / contentLength);
                            }
                        }

                        // The complete reply is returned at once, and each caller decodes it
                        // itself.
                        return memoryStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a failure by looking for HTTP status codes in parentheses in the exception
        /// message, the way WebException messages for protocol errors show them.
        /// </summary>
        private static NoonServerResponse<T> CreateExceptionResponse<T>(Exception exception) {
            WebException webException = exception as WebException;
            // Codes 404, 503 and 522 all map to ServiceUnavailable, with the WebException
            // attached.
            if (webException != null && (webException.Message.Contains("(404)") || webException.Message.Contains("(503)") || webException.Message.Contains("(522)")))
                return new NoonServerResponse<T>(NoonServerResponseCode.ServiceUnavailable, webException);

            // For a 500 reply, the server's response body is read as text and used as the
            // NoonException message, so the server's error text reaches the caller.
            if (exception.Message.Contains("(500)")) {
                string message;
                Stream stream = webException?.Response.GetResponseStream();
                // An IOException is not a WebException, so webException is null and the
                // null-conditional yields a null stream. The generic message is used in that case.
                if (stream == null)
                    return new NoonServerResponse<T>(new NoonException("An unknown error occurred.", exception));

                using (StreamReader reader = new StreamReader(stream))
                    message = reader.ReadToEnd();

                return new NoonServerResponse<T>(new NoonException(message, exception));
            }
            // Every other case wraps the WebException as it is. For an IOException that reaches
            // this line the argument is null.
            return new NoonServerResponse<T>(webException);
        }

        /// <summary>
        /// The signature text is "Noon" followed by every current parameter value in insertion
        /// order, without names. It is hashed with SHA-512 and written as 128 uppercase hex digits.
        /// For example, Command "IsSchoolUnlocked", SchoolNumber "123" and RegistrationKey "abc"
        /// hash "NoonIsSchoolUnlocked123abc". The method must run after all other parameters are
        /// added, and changing their order changes the signature. Signature and Complete are added
        /// afterwards, so they are not part of the hashed text.
        /// </summary>
        private static void AddValidatiosParameters(NameValueCollection parameters) {
            StringBuilder validator = new StringBuilder("Noon");
            foreach (string parameterName in parameters) {
                validator.Append(parameters[parameterName]);
            }

            byte[] data = Encoding.UTF8.GetBytes(validator.ToString());
            SHA512 sha512 = SHA512.Create();
            string signature = ByteArrayToHexString(sha512.ComputeHash(data));
            parameters.Add("Signature", signature);
            parameters.Add("Complete", "True");
        }

        /// <summary>
        /// BitConverter.ToString writes bytes as uppercase hex pairs joined by hyphens; for example
        /// {0x0A, 0xFF} gives "0A-FF", and removing the hyphens gives "0AFF".
        /// </summary>
        private static string ByteArrayToHexString(byte[] byteArray) {
            return BitConverter.ToString(byteArray).Replace("-", string.Empty);
        }

        /// <summary>
        /// Copies the SecureString into unmanaged memory and builds a managed string from it. The
        /// finally block zeroes and frees the unmanaged copy even if building the string throws.
        /// </summary>
        private static string ConvertToUnsecureString(SecureString securePassword) {
            IntPtr ptr = IntPtr.Zero;
            try {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(ptr);
            }
            finally {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
