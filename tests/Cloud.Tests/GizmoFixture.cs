using System;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;

using Jalbebex.Copernicus.Api;
using Jalbebex.Everywhere.Api;
using Jalbebex.Gizmo.Security.Extensions;
using Jalbebex.Gizmo.Server;
using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Web;

using Xunit;

namespace Cloud.Tests
{
    /// <summary>The server stand-in on a free loopback port over Azurite, with a fresh school and its first account.</summary>
    public sealed class GizmoFixture : IAsyncLifetime
    {
        public const string SchoolState = "BY";

        private WebApplication app;

        /// <summary>
        /// "T" plus the first 8 hex digits of a new GUID, e.g. "T1a2b3c4d". Each fixture gets its
        /// own school in shared storage.
        /// </summary>
        public string SchoolNumber { get; } = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Without GIZMO_STORAGE the local storage emulator is used.
        /// </summary>
        public static string StorageConnection => Environment.GetEnvironmentVariable("GIZMO_STORAGE") ?? "UseDevelopmentStorage=true";
        public string BaseUrl { get; private set; }
        public Session Admin { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port. Both storages use the same connection.
            app = await Program.CreateAsync(new[] { "--port", "0", "--schools", $"{SchoolState}:{SchoolNumber}", "--JalbebexStorage", StorageConnection, "--EverywhereStorage", StorageConnection });
            await app.StartAsync();
            // Urls is read after StartAsync, so it holds the bound port rather than 0.
            BaseUrl = app.Urls.First() + "/";
            Admin = await LoginAsync(await RegisterAsync("admin", "Geheim!1"), "Geheim!1");
        }

        public async Task DisposeAsync()
        {
            await app.DisposeAsync();
        }

        public CopernicusPublicService Public() => new CopernicusPublicService(BaseUrl, SchoolState, SchoolNumber);

        public static SecureString Password(string value)
        {
            var password = new SecureString();
            password.SetString(value);
            return password;
        }

        /// <summary>Registers an account with a unique name built from the given one; returns that name.</summary>
        public async Task<string> RegisterAsync(string name, string password)
        {
            // A 32-hex-digit GUID suffix keeps repeated names such as "admin" unique across tests
            // and runs.
            var accountName = $"{name} {Guid.NewGuid():N}";
            using (var service = Public())
                await service.RegisterAsync(accountName, Password(password), "Frau " + name);
            return accountName;
        }

        public async Task<Session> LoginAsync(string accountName, string password)
        {
            using (var service = Public())
            {
                // The server returns the PRF, salt and iteration count that the client needs to
                // derive the key for login.
                var (accountId, prf, salt, iterationCount) = await service.RequestLoginAsync(accountName);
                var session = new Session { AccountId = accountId.Value, Password = Password(password), Salt = salt, Prf = prf, IterationCount = iterationCount, Fixture = this };
                using (var login = new CopernicusLoginService(BaseUrl, "TLH to Go", SchoolState, SchoolNumber, session.AccountId, session.Password, salt, prf, iterationCount))
                    (session.Type, session.Protection) = await login.LoginAsync();
                // Both private services use the protection returned by this login.
                session.Everywhere = session.CreateEverywhere(session.Protection);
                session.Copernicus = new CopernicusPrivateService(BaseUrl, SchoolState, SchoolNumber, session.AccountId, session.Password, salt, prf, iterationCount, session.Protection);
                return session;
            }
        }
    }

    public sealed class Session
    {
        public GizmoFixture Fixture;
        public Guid AccountId;
        public SecureString Password;
        public byte[] Salt;
        public string Prf;
        public int IterationCount;
        public AccountType Type;
        public RequestProtection Protection;
        public EverywherePrivateService Everywhere;
        public CopernicusPrivateService Copernicus;

        /// <summary>
        /// The protection is an argument here, not the Protection field, so a second service can be
        /// built with another one.
        /// </summary>
        public EverywherePrivateService CreateEverywhere(RequestProtection protection) =>
            new EverywherePrivateService(Fixture.BaseUrl, GizmoFixture.SchoolState, Fixture.SchoolNumber, AccountId, Password, Salt, Prf, IterationCount, protection);
    }
}
