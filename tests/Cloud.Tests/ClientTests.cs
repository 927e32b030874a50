using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Models;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Exceptions;
using Jalbebex.Copernicus.Api;

using Xunit;

namespace Cloud.Tests
{
    /// <summary>The clients of 004 and 007 against the server stand-in over loopback.</summary>
    public class ClientTests : IClassFixture<GizmoFixture>
    {
        private readonly GizmoFixture fixture;

        public ClientTests(GizmoFixture fixture)
        {
            this.fixture = fixture;
        }

        private static async Task<JalbebexServiceException> FailsAsync(HttpStatusCode statusCode, string errorCode, Func<Task> call)
        {
            var e = await Assert.ThrowsAsync<JalbebexServiceException>(call);
            Assert.Equal(statusCode, e.StatusCode);
            Assert.Equal(errorCode, e.ErrorCode);
            return e;
        }

        private static string Unique(string name) => $"{name} {Guid.NewGuid():N}";

        [Fact]
        public async Task Register_ThenRequestLoginGivesKeyDerivationData()
        {
            var name = Unique("Müller & Co+1");
            using (var service = fixture.Public())
            {
                var accountId = await service.RegisterAsync(name, GizmoFixture.Password("Geheim!1"), "Frau Müller");
                var (foundId, prf, salt, iterationCount) = await service.RequestLoginAsync(name);

                Assert.Equal(accountId, foundId);
                Assert.Equal("2.16.840.1.101.3.4.2.3", prf);
                Assert.Equal(64, salt.Length);
                Assert.Equal(211_182, iterationCount);
                Assert.Null((await service.RequestLoginAsync(Unique("Niemand"))).accountId);
                await FailsAsync(HttpStatusCode.Conflict, "UserNameAlreadyTaken", () => service.RegisterAsync(name, GizmoFixture.Password("Anders!2"), "Herr Müller"));
            }
        }

        [Fact]
        public async Task Login_GivesAccountTypeAndFreshRequestProtection()
        {
            Assert.Equal(AccountType.Administrator, fixture.Admin.Type);

            var second = await fixture.LoginAsync(await fixture.RegisterAsync("Lehrerin", "Kreide#7"), "Kreide#7");
            Assert.Equal(AccountType.None, second.Type);
            Assert.Equal(0, second.Protection.Nonce);
            Assert.NotEqual(fixture.Admin.Protection.Salt, second.Protection.Salt);
            await FailsAsync(HttpStatusCode.Forbidden, "AccountTypeNotSet", () => second.Everywhere.GetSheetListAsync());
        }

        [Fact]
        public async Task GetAccountList_ListsTheSchoolsAccounts()
        {
            var name = await fixture.RegisterAsync("Referendar", "Tafel#1");
            var accountId = (await fixture.Public().RequestLoginAsync(name)).accountId;

            var accounts = await fixture.Admin.Copernicus.GetAccountListAsync();

            var account = Assert.Single(accounts, a => a.AccountId == accountId);
            Assert.Equal("Frau Referendar", account.DisplayName);
            Assert.Equal(AccountType.None, account.AccountType);
            Assert.Contains(accounts, a => a.AccountId == fixture.Admin.AccountId && a.AccountType == AccountType.Administrator);
        }

        [Fact]
        public async Task SetAccountType_LetsTheAccountWork()
        {
            var teacher = await fixture.LoginAsync(await fixture.RegisterAsync("Fachlehrer", "Tafel#2"), "Tafel#2");

            await fixture.Admin.Copernicus.SetAccountTypeAsync(teacher.AccountId, AccountType.Standard);

            Assert.Contains(await fixture.Admin.Copernicus.GetAccountListAsync(), a => a.AccountId == teacher.AccountId && a.AccountType == AccountType.Standard);
            Assert.Empty(await teacher.Everywhere.GetSheetListAsync());
            await FailsAsync(HttpStatusCode.Forbidden, "AccountTypeNotSufficient", () => fixture.Admin.Copernicus.SetAccountTypeAsync(teacher.AccountId, AccountType.SystemOperator));
            await fixture.Admin.Copernicus.SetAccountTypeAsync(teacher.AccountId, AccountType.Blocked);
            await FailsAsync(HttpStatusCode.Forbidden, "AccountBlocked", () => teacher.Everywhere.GetSheetListAsync());
        }

        [Fact]
        public async Task DeleteAccount_RemovesAccountAndName()
        {
            var name = await fixture.RegisterAsync("Praktikant", "Tafel#3");
            var accountId = (await fixture.Public().RequestLoginAsync(name)).accountId.Value;

            await fixture.Admin.Copernicus.DeleteAccountAsync(accountId);

            Assert.DoesNotContain(await fixture.Admin.Copernicus.GetAccountListAsync(), a => a.AccountId == accountId);
            Assert.Null((await fixture.Public().RequestLoginAsync(name)).accountId);
            await FailsAsync(HttpStatusCode.Forbidden, "AccountNotFound", () => fixture.Admin.Copernicus.DeleteAccountAsync(accountId));
        }

        [Fact]
        public async Task Sheets_CreateListRenameDelete()
        {
            var everywhere = fixture.Admin.Everywhere;
            var name = Unique("Mathe 4b");
            var sheetId = await everywhere.CreateSheetAsync(name);
            Assert.Contains(await everywhere.GetSheetListAsync(), s => s.SheetId == sheetId && s.SheetName == name);

            await everywhere.RenameSheetAsync(sheetId, name + " neu");
            Assert.Contains(await everywhere.GetSheetListAsync(), s => s.SheetId == sheetId && s.SheetName == name + " neu");

            var taken = await everywhere.CreateSheetAsync(name);
            await FailsAsync(HttpStatusCode.Conflict, "SheetNameAlreadyTaken", () => everywhere.CreateSheetAsync(name));
            await FailsAsync(HttpStatusCode.Conflict, "SheetNameAlreadyTaken", () => everywhere.RenameSheetAsync(sheetId, name));

            await everywhere.DeleteSheetAsync(sheetId, name + " neu");
            Assert.DoesNotContain(await everywhere.GetSheetListAsync(), s => s.SheetId == sheetId);
            await everywhere.CreateSheetAsync(name + " neu");
            await FailsAsync(HttpStatusCode.NotFound, "SheetNotFound", () => everywhere.RenameSheetAsync(sheetId, Unique("x")));
        }

        [Fact]
        public async Task Templates_CreateListRenameSaveLoadDelete()
        {
            var everywhere = fixture.Admin.Everywhere;
            var name = Unique("Zeugnis");
            var templateId = await everywhere.CreateTemplateAsync("Grundschule", name);
            Assert.Null(await everywhere.LoadTemplateAsync(templateId));

            await everywhere.RenameTemplateAsync(templateId, name + " 2");
            Assert.Contains(await everywhere.GetTemplateListAsync(), t => t.TemplateId == templateId && t.TemplateCategory == "Grundschule" && t.TemplateName == name + " 2");
            await FailsAsync(HttpStatusCode.Conflict, "TemplateNameAlreadyTaken", () => everywhere.CreateTemplateAsync("Grundschule", name + " 2"));

            var content = Encoding.UTF8.GetBytes("<Vorlage>Halbjahr</Vorlage>");
            await everywhere.SaveTemplateAsync(templateId, content);
            Assert.Equal(content, await everywhere.LoadTemplateAsync(templateId));

            await everywhere.DeleteTemplateAsync(templateId, "Grundschule", name + " 2");
            Assert.DoesNotContain(await everywhere.GetTemplateListAsync(), t => t.TemplateId == templateId);
            await FailsAsync(HttpStatusCode.NotFound, "TemplateNotFound", () => everywhere.LoadTemplateAsync(templateId));
        }

        [Fact]
        public async Task SheetResults_CreateSaveListLoadDelete()
        {
            var everywhere = fixture.Admin.Everywhere;
            var studentHash = Guid.NewGuid().ToByteArray().Concat(new byte[] { 0xFB, 0xFF }).ToArray();
            var resultId = await everywhere.CreateSheetResultAsync(studentHash, 2026, 7, "Deutsch");
            await FailsAsync(HttpStatusCode.Conflict, "SheetResultAlreadyExists", () => everywhere.CreateSheetResultAsync(studentHash, 2026, 7, "Deutsch"));
            var otherId = await everywhere.CreateSheetResultAsync(studentHash, 2026, 7, "Sachkunde/Heimat");

            var content = new byte[] { 1, 2, 3, 4 };
            await everywhere.SaveSheetResultAsync(resultId, content);
            var list = (await everywhere.GetSheetResultListAsync(studentHash)).OrderBy(r => r.Subject).ToList();
            Assert.Equal(new[] { resultId, otherId }, list.Select(r => r.SheetResultId));
            Assert.Equal((2026, 7, "Deutsch"), (list[0].Year, list[0].Month, list[0].Subject));
            Assert.Equal(content, await everywhere.LoadSheetResultAsync(resultId));

            await everywhere.DeleteSheetResultAsync(resultId, studentHash, 2026, 7, "Deutsch");
            Assert.Equal(new[] { otherId }, (await everywhere.GetSheetResultListAsync(studentHash)).Select(r => r.SheetResultId));
            await FailsAsync(HttpStatusCode.NotFound, "SheetResultNotFound", () => everywhere.LoadSheetResultAsync(resultId));
        }

        [Fact]
        public async Task SheetNodes_SaveLoadDelete()
        {
            var everywhere = fixture.Admin.Everywhere;
            var sheetId = await everywhere.CreateSheetAsync(Unique("Knoten"));
            var root = new SheetNode { NodeId = Guid.NewGuid(), TypeId = Guid.NewGuid(), Index = 0, Content = new byte[] { 9 } };
            var child = new SheetNode { NodeId = Guid.NewGuid(), TypeId = Guid.NewGuid(), ParentId = root.NodeId.Value, Index = 1, Content = new byte[] { 8, 7 } };
            var loaded = await everywhere.LoadAllSheetNodesAsync(sheetId);
            Assert.Empty(loaded);

            await everywhere.SaveSheetNodesAsync(sheetId, new[] { root, child });
            loaded = await everywhere.LoadAllSheetNodesAsync(sheetId);
            var loadedChild = Assert.Single(loaded, n => n.NodeId == child.NodeId);
            Assert.Equal((root.NodeId.Value, 1, sheetId), (loadedChild.ParentId, loadedChild.Index, loadedChild.SheetId.Value));
            Assert.Equal(child.Content, loadedChild.Content);

            // Saving again what was loaded keeps the caller's objects as they were.
            await everywhere.SaveSheetNodesAsync(sheetId, loaded);
            Assert.All(loaded, n => Assert.Equal(sheetId, n.SheetId));

            await everywhere.DeleteSheetNodesAsync(sheetId, new[] { child.NodeId.Value });
            Assert.Equal(new[] { root.NodeId }, (await everywhere.LoadAllSheetNodesAsync(sheetId)).Select(n => n.NodeId));
        }

        [Fact]
        public async Task SheetValues_SaveLoadPerStudent()
        {
            var everywhere = fixture.Admin.Everywhere;
            var sheetId = await everywhere.CreateSheetAsync(Unique("Werte"));
            var anna = new byte[] { 1, 1, 1 };
            var ben = new byte[] { 2, 2, 2 };
            var value = new SheetValue { NodeId = Guid.NewGuid(), Content = Encoding.UTF8.GetBytes("sehr gut") };

            await everywhere.SaveSheetValuesAsync(sheetId, anna, new[] { value });
            await everywhere.SaveSheetValuesAsync(sheetId, ben, new[] { new SheetValue { NodeId = value.NodeId, Content = new byte[] { 3 } } });

            var loaded = Assert.Single(await everywhere.LoadAllSheetValuesAsync(sheetId, anna));
            Assert.Equal((value.NodeId, sheetId, anna), (loaded.NodeId, loaded.SheetId.Value, loaded.StudentHash));
            Assert.Equal(value.Content, loaded.Content);
            Assert.Equal(new byte[] { 3 }, Assert.Single(await everywhere.LoadAllSheetValuesAsync(sheetId, ben)).Content);
            await FailsAsync(HttpStatusCode.NotFound, "SheetNotFound", () => everywhere.LoadAllSheetValuesAsync(Guid.NewGuid(), anna));
        }

        [Fact]
        public async Task WrongPassword_IsRefusedAsInvalidSignature()
        {
            var admin = fixture.Admin;
            using (var login = new CopernicusLoginService(fixture.BaseUrl, "TLH to Go", GizmoFixture.SchoolState, fixture.SchoolNumber, admin.AccountId, GizmoFixture.Password("Falsch!1"), admin.Salt, admin.Prf, admin.IterationCount))
                await FailsAsync(HttpStatusCode.Forbidden, "InvalidSignature", () => login.LoginAsync());
        }

        [Fact]
        public async Task ReplayedNonce_IsRefused()
        {
            var admin = fixture.Admin;
            await admin.Everywhere.CreateSheetAsync(Unique("Einmal"));

            // A second protection object of the same login sends nonces the server has seen already.
            using (var replaying = admin.CreateEverywhere(new RequestProtection(admin.Protection.Salt)))
                await FailsAsync(HttpStatusCode.Forbidden, "InvalidSaltOrNonce", () => replaying.CreateSheetAsync(Unique("Nochmal")));
            using (var wrongSalt = admin.CreateEverywhere(new RequestProtection(admin.Protection.Salt + 1, admin.Protection.Nonce + 100)))
                await FailsAsync(HttpStatusCode.Forbidden, "InvalidSaltOrNonce", () => wrongSalt.CreateSheetAsync(Unique("Nochmal")));
        }

        [Fact]
        public async Task StaleDate_IsRefusedAsInvalidTimestamp()
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Get, $"{fixture.BaseUrl}RequestLogin?schoolState={GizmoFixture.SchoolState}&schoolNumber={fixture.SchoolNumber}&accountName=admin"))
            {
                request.Headers.Date = DateTimeOffset.UtcNow.AddMinutes(-20);
                var response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("InvalidTimestamp", response.Headers.GetValues("x-s-error-code").Single());
            }
        }
    }
}
