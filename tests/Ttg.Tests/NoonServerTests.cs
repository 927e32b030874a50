/*
 * Drives the Teamwork client NoonServer against a Noon server. It checks that school commands are
 * refused without a licence, and that an encrypted export reaches only its recipient. Each test
 * instance has its own random school number, its own temporary folder and its own client. The
 * constructor points the app config's server address at NOON_SERVER_URL, and Dispose removes that
 * key and the folder. The licensed test hosts a server in process and repoints the address to it.
 * CreateAccountAsync registers identities saved in the folder, and ErrorCode pulls the numeric
 * code out of a refused reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Encryption;
using Jalbebex.Ttg.Noon.Server;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// Teamwork through the client (NoonServer, the identities, Cipher). The server stand-in that .ci/start-noon.sh
    /// starts (NOON_SERVER_URL) grants no licence; a licensed school needs the stand-in hosted in the test's process.
    /// Each test uses a school of its own.
    /// </summary>
    [Collection("Database")]
    public class NoonServerTests : IDisposable
    {
        private const string RegistrationKey = "ABCD-EFGH-IJKL";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test draws its own school: six digits
        /// from 100000 to 999998 followed by four hex characters of a GUID, for example "482193" +
        /// "7f3c".
        /// </summary>
        private readonly string schoolNumber = new Random().Next(100000, 999999).ToString() + Guid.NewGuid().ToString("N").Substring(0, 4);
        /// <summary>
        /// The folder is created when the instance is built and is deleted with all identity and
        /// export files in Dispose.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly NoonServer server = new NoonServer();

        public NoonServerTests()
        {
            var address = Environment.GetEnvironmentVariable("NOON_SERVER_URL");
            Assert.False(string.IsNullOrEmpty(address), "NOON_SERVER_URL is not set (.ci/start-noon.sh).");
            // Tests overwrite this value later to reach other servers; Dispose removes it again.
            AppConfig.SetValue(NoonServer.ServerAddressKey, address);
        }

        public void Dispose()
        {
            // This keeps a later test in the collection from inheriting whatever address a test
            // left behind.
            AppConfig.RemoveKey(NoonServer.ServerAddressKey);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Saves a new identity under the account name in the test folder and registers its public
        /// blob for this school. It asserts OK and a true result, then reloads the file to check
        /// that the stored key matches.
        /// </summary>
        private async Task<NoonPrivateIdentity> CreateAccountAsync(string name)
        {
            var path = Path.Combine(folder, name + ".Identity");
            var identity = await NoonPrivateIdentity.CreateNewAsync(path);
            var response = await server.CreateAccountAsync(schoolNumber, RegistrationKey, name, identity.GetPublicBlob());
            Assert.Equal(NoonServerResponseCode.OK, response.Code);
            Assert.True(response.Result);

            // The key on disk is the account's key.
            Assert.Equal(identity.GetPublicBlob(), NoonPrivateIdentity.LoadFromFile(path).GetPublicBlob());
            return identity;
        }

        /// <summary>The code of an error reply, read from its line "Code: n" as NoonService.HandleFailure reads it.</summary>
        private static int ErrorCode<T>(NoonServerResponse<T> response)
        {
            Assert.Equal(NoonServerResponseCode.InternalError, response.Code);
            // Single fails the test when the message holds no such line or several. A line "Code:
            // -10" gives -10.
            var line = response.Exception.Message.Split('\n').Single(l => l.StartsWith("Code: "));
            return int.Parse(line.Substring("Code: ".Length));
        }

        [Fact]
        public async Task SchoolCommands_WithoutTeamworkLicence_AreRefusedWithCodeMinus10()
        {
            // With an active subscription the question goes to the server, which answers that no
            // licence is held.
            var asked = await server.HasLicenseAsync(schoolNumber, RegistrationKey, isActiveSubscription: true);
            Assert.Equal(NoonServerResponseCode.OK, asked.Code);
            Assert.Equal(Tuple.Create(false, false), asked.Result);

            // "Per Teamwork senden" and "Daten aus Teamwork übernehmen" reach these commands without asking HasLicense.
            var key = new byte[] { 1, 2, 3 };
            var path = Path.Combine(folder, "Teamwork.ttgexp");
            File.WriteAllBytes(path, key);
            Assert.Equal(-10, ErrorCode(await server.UnlockSchoolAsync(schoolNumber, RegistrationKey, "Passwort 1")));
            Assert.Equal(-10, ErrorCode(await server.GetAccountsAsync(schoolNumber, RegistrationKey)));
            Assert.Equal(-10, ErrorCode(await server.UploadFileAsync(schoolNumber, RegistrationKey, key, new Dictionary<byte[], byte[]> { { key, key } }, path, null)));
            Assert.Equal(-10, ErrorCode(await server.DownloadFirstFileAsync(schoolNumber, RegistrationKey, key, null)));

            // Another path on the same server answers 404: the service counts as down.
            AppConfig.SetValue(NoonServer.ServerAddressKey, new Uri(new Uri(Environment.GetEnvironmentVariable("NOON_SERVER_URL")), "/ttg/Noon/Wartung.php").ToString());
            var down = await server.IsServiceAvailableAsync();
            Assert.Equal(NoonServerResponseCode.ServiceUnavailable, down.Code);
            Assert.False(down.Result);

            // Without an active subscription the client answers itself, even with the server down.
            AppConfig.SetValue(NoonServer.ServerAddressKey, "http://127.0.0.1:1/ttg/Noon/Noon.php");
            var local = await server.HasLicenseAsync(schoolNumber, RegistrationKey, isActiveSubscription: false);
            Assert.Equal(NoonServerResponseCode.OK, local.Code);
            Assert.Equal(Tuple.Create(false, false), local.Result);
        }

        [Fact]
        public async Task Teamwork_LicensedSchool_DeliversTheEncryptedExportToTheRecipientOnly()
        {
            // The licence is granted in this process only: the stand-in is hosted here, on a free loopback port.
            var commands = new NoonCommands(new SchoolStore(null), new Version(), new Version());
            commands.GrantLicense(schoolNumber);
            // A port of 0 leaves the choice of port to the system, and the host is disposed when
            // the test ends.
            await using var host = await Jalbebex.Ttg.Noon.Server.Program.StartAsync(commands, 0);
            // The client now talks to the hosted server: its first URL plus the endpoint path.
            AppConfig.SetValue(NoonServer.ServerAddressKey, host.Urls.First() + Jalbebex.Ttg.Noon.Server.Program.Endpoint);

            Assert.Equal(Tuple.Create(true, true), (await server.HasLicenseAsync(schoolNumber, RegistrationKey, isActiveSubscription: true)).Result);
            Assert.True((await server.UnlockSchoolAsync(schoolNumber, RegistrationKey, "Sonne, Mond und Sterne 7")).Result);
            var sender = await CreateAccountAsync("Frau Müller");
            var recipient = await CreateAccountAsync("Herr Schäfer");

            // The accounts map the Base64 form of each public blob to the account name.
            var accounts = (await server.GetAccountsAsync(schoolNumber, RegistrationKey)).Result;
            Assert.Equal(2, accounts.Count);
            Assert.Equal("Frau Müller", accounts[Convert.ToBase64String(sender.GetPublicBlob())]);
            Assert.Equal("Herr Schäfer", accounts[Convert.ToBase64String(recipient.GetPublicBlob())]);

            // As the Teamwork export does it: the exchange file encrypted once, the session key wrapped for each recipient.
            var textModule = TextModule.CreateNew(true);
            textModule.Packet = "Teamwork";
            textModule.Category = "Deutsch";
            textModule.Text = "[Vorname] arbeitet im Team mit.";
            textModule.Save();
            byte[] export;
            using (var stream = new MemoryStream())
            {
                // Only the text module list is filled; the closing string is the note that Import
                // hands back.
                NewDataExchange.Export(stream, new List<Student>(), new List<Subject>(), new List<Rating>(), new List<TextModule> { textModule }, new List<TemplateInfo>(), null, false, false, false, false, "Für Herrn Schäfer");
                export = stream.ToArray();
            }
            var sessionKey = Cipher.GenerateSessionKey();
            var path = Path.Combine(folder, "Teamwork.ttgexp");
            File.WriteAllBytes(path, Cipher.AesEncrypt(export, sessionKey));
            // Each recipient entry pairs a public blob with the session key encrypted for that
            // key. The sender has no entry and gets a count of 0 below.
            var recipients = new Dictionary<byte[], byte[]> { { recipient.GetPublicBlob(), new NoonPublicIdentity(recipient.GetPublicBlob()).Encrypt(sessionKey) } };

            var upload = await server.UploadFileAsync(schoolNumber, RegistrationKey, sender.GetPublicBlob(), recipients, path, null);
            Assert.Equal(NoonServerResponseCode.OK, upload.Code);
            Assert.True(upload.Result);
            Assert.Equal(1, (await server.GetFileCountAsync(schoolNumber, RegistrationKey, recipient.GetPublicBlob())).Result);
            Assert.Equal(0, (await server.GetFileCountAsync(schoolNumber, RegistrationKey, sender.GetPublicBlob())).Result);

            // [0] sender key, [1] wrapped session key, [2] upload time, [3] the encrypted file.
            var download = await server.DownloadFirstFileAsync(schoolNumber, RegistrationKey, recipient.GetPublicBlob(), null);
            Assert.Equal(NoonServerResponseCode.OK, download.Code);
            var file = Assert.Single(download.Result).Value;
            Assert.Equal(sender.GetPublicBlob(), file[0]);
            // The upload time arrives as ASCII Unix seconds and is parsed with int.Parse. The
            // window from five minutes before to one minute after now allows for clocks slightly
            // apart.
            var uploaded = DateTimeOffset.FromUnixTimeSeconds(int.Parse(Encoding.ASCII.GetString(file[2])));
            Assert.InRange(uploaded, DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddMinutes(1));
            var received = Path.Combine(folder, "empfangen.ttgexp");
            // The recipient unwraps the session key with its private identity and decrypts the
            // file with it. The result is written to disk because Import reads from a path.
            File.WriteAllBytes(received, Cipher.AesDecrypt(file[3], recipient.Decrypt(file[1])));
            Assert.True(NewDataExchange.Import(received, out var students, out var subjects, out var ratings, out var textModules, out var templates, out string note, true));
            Assert.Equal("Für Herrn Schäfer", note);
            Assert.Equal("[Vorname] arbeitet im Team mit.", Assert.Single(textModules).Text);

            // Downloading removes the file: the count drops to 0, and a second download returns
            // nothing.
            Assert.Equal(0, (await server.GetFileCountAsync(schoolNumber, RegistrationKey, recipient.GetPublicBlob())).Result);
            Assert.Empty((await server.DownloadFirstFileAsync(schoolNumber, RegistrationKey, recipient.GetPublicBlob(), null)).Result);
        }
    }
}
