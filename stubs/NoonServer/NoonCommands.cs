// Stand-in for the Teamwork ("Noon") server: the commands the client (Jalbebex.Ttg.Noon.Engine.Core.NoonServer) sends and
// the replies it parses. A reply is ASCII text; an error is status 500 with a German message and a line "Code: n", which
// the client reads (-10 no Teamwork licence, -11 invalid registration key, -102 wrong admin password, -1001 account name
// taken; -100 school not unlocked is this server's own). A school holds a licence only when the process hosting these
// commands grants it (GrantLicense, called by a test in-process); every school command of any other school is refused
// with -10, as the real server refuses it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Jalbebex.Ttg.Noon.Server {
    public sealed class NoonReply {
        public NoonReply(int statusCode, string text) {
            StatusCode = statusCode;
            Text = text;
        }

        public int StatusCode { get; }

        public string Text { get; }

        public static NoonReply Ok(string text) {
            return new NoonReply(200, text);
        }

        public static NoonReply Ok(bool value) {
            return new NoonReply(200, value ? "True" : "False");
        }

        public static NoonReply Error(int code, string message) {
            return new NoonReply(500, message + "\nCode: " + code + "\n");
        }

        public static NoonReply BadRequest(string message) {
            return new NoonReply(400, message);
        }
    }

    public sealed class NoonCommands {
        private const int NoLicense = -10;
        private const int InvalidRegistrationKey = -11;
        private const int SchoolNotUnlocked = -100;
        private const int BadAdminKey = -102;
        private const int AccountAlreadyExists = -1001;

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly SchoolStore store;
        private readonly Version minimumVersion;
        private readonly Version maximumVersion;
        private readonly HashSet<string> licensedSchools = new HashSet<string>();

        public NoonCommands(SchoolStore store, Version minimumVersion, Version maximumVersion) {
            this.store = store;
            this.minimumVersion = minimumVersion;
            this.maximumVersion = maximumVersion;
        }

        /// <summary>Grants the school a Teamwork licence for as long as these commands live; kept in memory only.</summary>
        public void GrantLicense(string schoolNumber) {
            lock (store)
                licensedSchools.Add(schoolNumber);
        }

        public NoonReply Execute(NoonRequest request) {
            if (request["Complete"] != "True")
                return NoonReply.BadRequest("Die Anfrage ist unvollständig.");
            if (!request.HasValidSignature())
                return NoonReply.BadRequest("Die Signatur der Anfrage ist ungültig.");

            lock (store) {
                try {
                    return ExecuteCommand(request);
                }
                catch (FormatException) {
                    return NoonReply.BadRequest("Ein Wert der Anfrage ist ungültig.");
                }
                catch (JsonException) {
                    return NoonReply.BadRequest("Ein Wert der Anfrage ist ungültig.");
                }
            }
        }

        private NoonReply ExecuteCommand(NoonRequest request) {
            string command = request["Command"];
            switch (command) {
                case "IsServiceAvailable":
                    return NoonReply.Ok(true);
                case "GetMinimumRequiredVersion":
                    return NoonReply.Ok(minimumVersion.ToString());
                case "GetMaximumAllowedVersion":
                    return NoonReply.Ok(maximumVersion.ToString());
                case "HasLicense":
                    // Valid licence, second flag: the licence this process granted, if any.
                    bool licensed = licensedSchools.Contains(request["SchoolNumber"] ?? string.Empty);
                    return NoonReply.Ok(licensed + "\n" + licensed);
                case "RegisterSchool":
                case "UnregisterSchool":
                case "ResetAdminPassword":
                    // Vendor commands: no vendor password is known here, so each is refused.
                    return NoonReply.Ok(false);
                case "GetAllLicenses":
                    return NoonReply.Ok(string.Empty);
            }

            string schoolNumber = request["SchoolNumber"];
            string registrationKey = request["RegistrationKey"];
            if (string.IsNullOrWhiteSpace(schoolNumber) || string.IsNullOrWhiteSpace(registrationKey))
                return NoonReply.Error(InvalidRegistrationKey, "Der Registrierungscode ist ungültig.");
            if (!licensedSchools.Contains(schoolNumber))
                return NoonReply.Error(NoLicense, "Keine Teamwork-Lizenz vorhanden.");

            store.Schools.TryGetValue(schoolNumber, out School school);
            if (school != null && school.RegistrationKey != registrationKey)
                return NoonReply.Error(InvalidRegistrationKey, "Der Registrierungscode ist ungültig.");

            if (command == "IsSchoolUnlocked")
                return NoonReply.Ok(school != null);
            if (command == "UnlockSchool")
                return UnlockSchool(schoolNumber, registrationKey, school, request["AdminPassword"]);
            if (school == null)
                return NoonReply.Error(SchoolNotUnlocked, "Die Schule ist für Teamwork nicht freigeschaltet.");

            switch (command) {
                case "CreateAccount":
                    return CreateAccount(school, Required(request, "AccountName"), Required(request, "PublicKey"));
                case "IsValidPublicKey":
                    return NoonReply.Ok(FindAccount(school, Required(request, "PublicKey")) != null);
                case "IsValidAdminPassword":
                    return NoonReply.Ok(school.IsAdminPassword(request["AdminPassword"]));
                case "DeleteAccount":
                    return DeleteAccount(school, Required(request, "PublicKey"), request["AdminPassword"]);
                case "ChangeAdminPassword":
                    return ChangeAdminPassword(school, request["OldAdminPassword"], request["NewAdminPassword"]);
                case "GetAccounts":
                    return NoonReply.Ok(ToBase64Json(school.Accounts.ToDictionary(a => a.PublicKey, a => a.Name)));
                case "UploadFile":
                    return UploadFile(school, Required(request, "SourcePublicKey"), Required(request, "TargetPublicAndSessionKeys"), request.Files.GetValueOrDefault("file"));
                case "GetFileCount":
                    string publicKey = Required(request, "PublicKey");
                    return NoonReply.Ok(school.Files.Count(f => f.Targets.ContainsKey(publicKey)).ToString());
                case "DownloadFirstFile":
                    return DownloadFirstFile(school, Required(request, "PublicKey"));
                default:
                    return NoonReply.BadRequest("Unbekannter Befehl.");
            }
        }

        private NoonReply UnlockSchool(string schoolNumber, string registrationKey, School school, string adminPassword) {
            if (school != null || string.IsNullOrEmpty(adminPassword))
                return NoonReply.Ok(false);

            store.Schools[schoolNumber] = new School { Number = schoolNumber, RegistrationKey = registrationKey, AdminPasswordHash = School.HashPassword(schoolNumber, adminPassword) };
            store.Save();
            return NoonReply.Ok(true);
        }

        private NoonReply CreateAccount(School school, string accountName, string publicKey) {
            string name = Encoding.UTF8.GetString(Convert.FromBase64String(accountName)).Trim();
            if (name.Length == 0 || Convert.FromBase64String(publicKey).Length == 0 || FindAccount(school, publicKey) != null)
                return NoonReply.Ok(false);
            if (school.Accounts.Any(a => string.Equals(Encoding.UTF8.GetString(Convert.FromBase64String(a.Name)).Trim(), name, StringComparison.OrdinalIgnoreCase)))
                return NoonReply.Error(AccountAlreadyExists, "Ein Teamwork-Konto mit dieser Bezeichnung existiert bereits.");

            school.Accounts.Add(new Account { PublicKey = publicKey, Name = accountName });
            store.Save();
            return NoonReply.Ok(true);
        }

        private NoonReply DeleteAccount(School school, string publicKey, string adminPassword) {
            if (!school.IsAdminPassword(adminPassword))
                return NoonReply.Error(BadAdminKey, "Das Passwort zur Verwaltung von Teamwork ist falsch.");

            Account account = FindAccount(school, publicKey);
            if (account == null)
                return NoonReply.Ok(false);

            school.Accounts.Remove(account);
            foreach (StoredFile file in school.Files.Where(f => f.Targets.Remove(publicKey)).ToList())
                RemoveIfServed(school, file);
            store.Save();
            return NoonReply.Ok(true);
        }

        private NoonReply ChangeAdminPassword(School school, string oldAdminPassword, string newAdminPassword) {
            if (!school.IsAdminPassword(oldAdminPassword))
                return NoonReply.Error(BadAdminKey, "Das Passwort zur Verwaltung von Teamwork ist falsch.");
            if (string.IsNullOrEmpty(newAdminPassword))
                return NoonReply.Ok(false);

            school.AdminPasswordHash = School.HashPassword(school.Number, newAdminPassword);
            store.Save();
            return NoonReply.Ok(true);
        }

        private NoonReply UploadFile(School school, string sourcePublicKey, string targetPublicAndSessionKeys, byte[] content) {
            Dictionary<string, string> targets = JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.ASCII.GetString(Convert.FromBase64String(targetPublicAndSessionKeys)));
            if (content == null || targets == null || targets.Count == 0 || FindAccount(school, sourcePublicKey) == null || targets.Keys.Any(k => FindAccount(school, k) == null))
                return NoonReply.Ok(false);

            StoredFile file = new StoredFile { Id = Guid.NewGuid().ToString("N"), SourcePublicKey = sourcePublicKey, Uploaded = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Targets = targets };
            store.WriteContent(file.Id, content);
            school.Files.Add(file);
            store.Save();
            return NoonReply.Ok(true);
        }

        /// <summary>The oldest file for the account: {id: [sender's public key, wrapped session key, upload time, content]}, each base64.</summary>
        private NoonReply DownloadFirstFile(School school, string publicKey) {
            StoredFile file = school.Files.FirstOrDefault(f => f.Targets.ContainsKey(publicKey));
            if (file == null)
                return NoonReply.Ok(ToBase64Json(new Dictionary<string, string[]>()));

            string[] data = { file.SourcePublicKey, file.Targets[publicKey], Convert.ToBase64String(Encoding.ASCII.GetBytes(file.Uploaded.ToString())), Convert.ToBase64String(store.ReadContent(file.Id)) };
            file.Targets.Remove(publicKey);
            RemoveIfServed(school, file);
            store.Save();
            return NoonReply.Ok(ToBase64Json(new Dictionary<string, string[]> { { file.Id, data } }));
        }

        private void RemoveIfServed(School school, StoredFile file) {
            if (file.Targets.Count > 0)
                return;

            school.Files.Remove(file);
            store.DeleteContent(file.Id);
        }

        private static Account FindAccount(School school, string publicKey) {
            return school.Accounts.FirstOrDefault(a => a.PublicKey == publicKey);
        }

        private static string Required(NoonRequest request, string name) {
            return request[name] ?? throw new FormatException(name);
        }

        /// <summary>Base64 of the JSON text; nothing at all is "[]".</summary>
        private static string ToBase64Json<T>(Dictionary<string, T> value) {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(value.Count == 0 ? "[]" : JsonSerializer.Serialize(value, JsonOptions)));
        }
    }
}
