/*
 * Writes each storage entity through a real table client, reads it back by partition and row key,
 * and compares the model taken from both as JSON, so any property lost or altered on the way fails
 * the test. RoundTripAsync is the shared path, and it also checks the keys each entity builds from
 * its model before anything is inserted. Every test instance draws its own school number, so the
 * rows and blobs of one test never meet those of another test or an earlier run. The account and
 * template tests then inspect the raw stored data beside the round trip.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;

using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Entities;
using Jalbebex.Gizmo.Storage.Extensions;
using Jalbebex.Gizmo.Storage.Models;

using Xunit;

namespace Cloud.Tests
{
    /// <summary>The storage entities of 008 written to and read back from Azurite.</summary>
    public class StorageTests
    {
        /// <summary>
        /// One storage account shared by all tests; every table and blob client below is created
        /// from it.
        /// </summary>
        private static readonly CloudStorageAccount Account = CloudStorageAccount.Parse(GizmoFixture.StorageConnection);
        /// <summary>
        /// Fixed and of UTC kind, so the value written and the one read back can give identical
        /// JSON, where a changing or local time could differ.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2026, 2, 1, 7, 30, 0, DateTimeKind.Utc);

        /// <summary>
        /// The first 8 of the 32 hex digits of a new Guid. xUnit builds a new instance for each
        /// test, so each test writes under its own keys and Insert never meets a row left by
        /// another run.
        /// </summary>
        private readonly string schoolNumber = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The partition shared by every entity except School, for example "BY:3f2a9c01". The
        /// account test relies on it to find exactly its own two rows.
        /// </summary>
        private string PartitionKey => "BY:" + schoolNumber;

        /// <summary>Inserts the entity, checks its keys and returns the model read back.</summary>
        private static async Task<TModel> RoundTripAsync<TEntity, TModel>(string tableName, TEntity entity, string partitionKey, string rowKey)
            where TEntity : Entity<TModel>, new()
            where TModel : class, new()
        {
            // CreateIfNotExistsAsync lets the first test that uses a table create it, while later
            // tests go on without error.
            var table = Account.CreateCloudTableClient().GetTableReference(tableName);
            await table.CreateIfNotExistsAsync();
            // The keys are read through ITableEntity before the insert, so a wrong key format
            // fails here rather than later as a row that Retrieve cannot find.
            Assert.Equal((partitionKey, rowKey), (((ITableEntity)entity).PartitionKey, ((ITableEntity)entity).RowKey));

            // Insert, unlike an upsert, fails when the row already exists, which the per-test
            // school number avoids.
            await table.ExecuteAsync(TableOperation.Insert(entity));
            // Retrieve is typed to TEntity, so the stored properties are read back into the same
            // entity class; the new() constraint on TEntity is what Retrieve needs to create it.
            var read = (TEntity)(await table.ExecuteAsync(TableOperation.Retrieve<TEntity>(partitionKey, rowKey))).Result;

            var model = (TModel)read;
            // Comparing JSON checks every serialized property, byte arrays and Guids included,
            // without depending on how the models implement Equals.
            Assert.Equal(JsonConvert.SerializeObject((TModel)entity), JsonConvert.SerializeObject(model));
            return model;
        }

        [Fact]
        public async Task School_RoundTrips()
        {
            var school = new School { SchoolId = Guid.NewGuid(), State = "BY", Number = schoolNumber, Name = "Grundschule am Bach", ApproxStudentCount = 240, HasActiveSubscription = true, HasReportModule = false, InsiderLevel = 1, Created = Created };
            // A school is keyed by its state as the partition and its number as the row key, not
            // by PartitionKey.
            await RoundTripAsync<SchoolEntity, School>(Settings.SchoolsTable, new SchoolEntity(school), "BY", schoolNumber);
        }

        [Fact]
        public async Task Account_AndIndex_RoundTrip_WithTypeStoredByName()
        {
            var account = new Account
            {
                SchoolState = "BY", SchoolNumber = schoolNumber, AccountId = Guid.NewGuid(), AccountName = "frau.berg", DisplayName = "Frau Berg",
                PasswordKey = new byte[] { 1, 2 }, PasswordSalt = new byte[] { 3 }, PasswordPrf = "2.16.840.1.101.3.4.2.3", PasswordIterationCount = 211_182,
                Type = AccountType.Standard, Created = Created, RequestSalt = long.MaxValue, RequestNonce = 12
            };
            // The account's row key is its id in "N" format: 32 hex digits without hyphens.
            await RoundTripAsync<AccountEntity, Account>(Settings.AccountsTable, new AccountEntity(account), PartitionKey, $"{account.AccountId:N}");
            var index = new AccountIndex { SchoolState = "BY", SchoolNumber = schoolNumber, AccountId = account.AccountId, AccountName = account.AccountName };
            // The index row sits in the same table and partition, keyed by "*" plus the account
            // name. A Guid in "N" format holds only hex digits, so the "*" keeps index keys apart
            // from account keys.
            await RoundTripAsync<AccountIndexEntity, AccountIndex>(Settings.AccountsTable, new AccountIndexEntity(index), PartitionKey, "*frau.berg");

            var table = Account.CreateCloudTableClient().GetTableReference(Settings.AccountsTable);
            // DynamicTableEntity reads the stored properties without the entity's own conversions,
            // so the raw column values become visible.
            var rows = await table.ExecuteQueryAsync(new TableQuery<DynamicTableEntity>().Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, PartitionKey)));
            // Exactly the account and its index; this holds only because the partition is unique
            // to this test.
            Assert.Equal(2, rows.Count);
            // The enum is stored as its name, not its number, so renaming an AccountType member
            // changes what is stored, while reordering the members does not.
            Assert.Equal("Standard", rows.Single(r => r.RowKey == $"{account.AccountId:N}").Properties["Type"].StringValue);
        }

        [Fact]
        public async Task Sheet_AndIndex_RoundTrip()
        {
            var sheet = new Sheet { SchoolState = "BY", SchoolNumber = schoolNumber, SheetId = Guid.NewGuid(), SheetName = "Mathe 4b", OwnerAccountId = Guid.NewGuid(), Created = Created };
            // Sheets follow the account pattern: the row key is the id in "N" format, and the
            // index key is "*" plus the sheet name, with its space kept.
            await RoundTripAsync<SheetEntity, Sheet>(Settings.SheetsTable, new SheetEntity(sheet), PartitionKey, $"{sheet.SheetId:N}");
            var index = new SheetIndex { SchoolState = "BY", SchoolNumber = schoolNumber, SheetId = sheet.SheetId, SheetName = sheet.SheetName };
            await RoundTripAsync<SheetIndexEntity, SheetIndex>(Settings.SheetsTable, new SheetIndexEntity(index), PartitionKey, "*Mathe 4b");
        }

        [Fact]
        public async Task SheetNode_RoundTrips()
        {
            var node = new SheetNode { SchoolState = "BY", SchoolNumber = schoolNumber, SheetId = Guid.NewGuid(), NodeId = Guid.NewGuid(), TypeId = Guid.NewGuid(), ParentId = Guid.NewGuid(), Index = 3, Content = new byte[] { 7 } };
            // Nodes are keyed by sheet id and node id joined by ':', so all nodes of one sheet
            // share a row key prefix.
            await RoundTripAsync<SheetNodeEntity, SheetNode>(Settings.SheetNodesTable, new SheetNodeEntity(node), PartitionKey, $"{node.SheetId:N}:{node.NodeId:N}");
        }

        [Fact]
        public async Task SheetValue_RoundTrips()
        {
            var value = new SheetValue { SchoolState = "BY", SchoolNumber = schoolNumber, StudentHash = new byte[] { 0xFB, 0xFF }, SheetId = Guid.NewGuid(), NodeId = Guid.NewGuid(), Content = new byte[] { 1 } };
            // The middle part is the student hash in URL-safe Base64 without padding. The bytes FB
            // FF give the groups 111110, 111111 and 1111(00), that is 62, 63 and 60. These are
            // written "-_8", where standard Base64 would give "+/8=", so both replaced characters
            // appear.
            await RoundTripAsync<SheetValueEntity, SheetValue>(Settings.SheetValuesTable, new SheetValueEntity(value), PartitionKey, $"{value.SheetId:N}:-_8:{value.NodeId:N}");
        }

        [Fact]
        public async Task SheetResult_AndIndex_RoundTrip()
        {
            var result = new SheetResult { SchoolState = "BY", SchoolNumber = schoolNumber, SheetResultId = Guid.NewGuid(), StudentHash = new byte[] { 1, 2, 3 }, Year = 2026, Month = 3, Subject = "Deutsch", OwnerAccountId = Guid.NewGuid(), Created = Created };
            await RoundTripAsync<SheetResultEntity, SheetResult>(Settings.SheetResultsTable, new SheetResultEntity(result), PartitionKey, $"{result.SheetResultId:N}");
            var index = new SheetResultIndex { SchoolState = "BY", SchoolNumber = schoolNumber, SheetResultId = result.SheetResultId, StudentHash = result.StudentHash, Year = 2026, Month = 3, Subject = "Deutsch" };
            // The index key is built from "*", then the hash {1,2,3} as "AQID", the year, the
            // month padded to "03", and the subject in standard Base64 with '=' stripped.
            // "Deutsch" is 7 bytes, which give 10 characters plus "==", and only the 10 remain.
            await RoundTripAsync<SheetResultIndexEntity, SheetResultIndex>(Settings.SheetResultsTable, new SheetResultIndexEntity(index), PartitionKey, "*AQID:2026:03:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Deutsch")).TrimEnd('='));
        }

        [Fact]
        public async Task Template_AndIndex_RoundTrip_AndBlobsList()
        {
            var template = new Template { SchoolState = "BY", SchoolNumber = schoolNumber, TemplateId = Guid.NewGuid(), TemplateCategory = "Zeugnis", TemplateName = "Halbjahr", OwnerAccountId = Guid.NewGuid(), Created = Created };
            await RoundTripAsync<TemplateEntity, Template>(Settings.TemplatesTable, new TemplateEntity(template), PartitionKey, $"{template.TemplateId:N}");
            var index = new TemplateIndex { SchoolState = "BY", SchoolNumber = schoolNumber, TemplateId = template.TemplateId, TemplateCategory = "Zeugnis", TemplateName = "Halbjahr" };
            // The template index key joins category and name with ':' after the "*".
            await RoundTripAsync<TemplateIndexEntity, TemplateIndex>(Settings.TemplatesTable, new TemplateIndexEntity(index), PartitionKey, "*Zeugnis:Halbjahr");

            // Blob container names cannot contain '/', so a trailing slash on the setting is
            // trimmed.
            var container = Account.CreateCloudBlobClient().GetContainerReference(Settings.TemplatesContainer.TrimEnd('/'));
            await container.CreateIfNotExistsAsync();
            // The virtual directory is the partition key, so blobs are named "BY:<number>/<name>"
            // and the listing below sees only this test's blobs.
            var directory = container.GetDirectoryReference(PartitionKey);
            await directory.GetBlockBlobReference($"{template.TemplateId:N}").UploadTextAsync("<Vorlage/>");
            await directory.GetBlockBlobReference("zweite").UploadTextAsync("<Vorlage/>");
            // One blob named by the template id and one with another name, both counted under the
            // same directory.
            Assert.Equal(2, (await directory.ListBlobsAsync()).Count);
        }
    }
}
