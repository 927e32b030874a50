// Part of the stand-in for the cloud service "Gizmo": its tables and blob containers, reached through the
// storage entities and extensions of 008.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;

using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Entities;
using Jalbebex.Gizmo.Storage.Extensions;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Server
{
    public sealed class GizmoStorage
    {
        /// <summary>RowKey range of the data rows: the '*' index rows sort before it.</summary>
        public const string DataRowsFrom = "0", DataRowsTo = "~";

        public GizmoStorage(string jalbebexStorage, string everywhereStorage)
        {
            var jalbebex = CloudStorageAccount.Parse(jalbebexStorage).CreateCloudTableClient();
            var everywhere = CloudStorageAccount.Parse(everywhereStorage);
            var everywhereTables = everywhere.CreateCloudTableClient();
            var everywhereBlobs = everywhere.CreateCloudBlobClient();

            Schools = jalbebex.GetTableReference(Settings.SchoolsTable);
            Accounts = jalbebex.GetTableReference(Settings.AccountsTable);
            Sheets = everywhereTables.GetTableReference(Settings.SheetsTable);
            SheetNodes = everywhereTables.GetTableReference(Settings.SheetNodesTable);
            SheetValues = everywhereTables.GetTableReference(Settings.SheetValuesTable);
            SheetResults = everywhereTables.GetTableReference(Settings.SheetResultsTable);
            Templates = everywhereTables.GetTableReference(Settings.TemplatesTable);
            TemplateBlobs = everywhereBlobs.GetContainerReference(Settings.TemplatesContainer.TrimEnd('/'));
            SheetResultBlobs = everywhereBlobs.GetContainerReference(Settings.SheetResultsContainer.TrimEnd('/'));
        }

        public CloudTable Schools { get; }
        public CloudTable Accounts { get; }
        public CloudTable Sheets { get; }
        public CloudTable SheetNodes { get; }
        public CloudTable SheetValues { get; }
        public CloudTable SheetResults { get; }
        public CloudTable Templates { get; }
        public CloudBlobContainer TemplateBlobs { get; }
        public CloudBlobContainer SheetResultBlobs { get; }

        public async Task CreateIfNotExistsAsync()
        {
            foreach (var table in new[] { Schools, Accounts, Sheets, SheetNodes, SheetValues, SheetResults, Templates })
                await table.CreateIfNotExistsAsync().ConfigureAwait(false);
            await TemplateBlobs.CreateIfNotExistsAsync().ConfigureAwait(false);
            await SheetResultBlobs.CreateIfNotExistsAsync().ConfigureAwait(false);
        }

        public async Task AddSchoolAsync(string state, string number)
        {
            if (await RetrieveAsync<SchoolEntity>(Schools, state, number).ConfigureAwait(false) != null)
                return;
            var school = new School { SchoolId = Guid.NewGuid(), State = state, Number = number, Created = DateTime.UtcNow };
            await Schools.ExecuteAsync(TableOperation.Insert(new SchoolEntity(school))).ConfigureAwait(false);
        }

        public static string PartitionKeyOf(string schoolState, string schoolNumber)
        {
            return string.Concat(schoolState, Entity.Separator, schoolNumber);
        }

        /// <summary>Blob of a template or sheet result: one folder per school.</summary>
        public static CloudBlockBlob BlobOf(CloudBlobContainer container, string partitionKey, Guid id)
        {
            return container.GetDirectoryReference(partitionKey).GetBlockBlobReference(id.ToString("N"));
        }

        public static async Task<TEntity> RetrieveAsync<TEntity>(CloudTable table, string partitionKey, string rowKey)
            where TEntity : ITableEntity, new()
        {
            var result = await table.ExecuteAsync(TableOperation.Retrieve<TEntity>(partitionKey, rowKey)).ConfigureAwait(false);
            return (TEntity)result.Result;
        }

        /// <summary>Rows of a partition whose RowKey lies in [from, to).</summary>
        public static Task<IList<TEntity>> QueryAsync<TEntity>(CloudTable table, string partitionKey, string from, string to)
            where TEntity : ITableEntity, new()
        {
            var filter = TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey),
                TableOperators.And,
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.GreaterThanOrEqual, from),
                    TableOperators.And,
                    TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.LessThan, to)));
            return table.ExecuteQueryAsync(new TableQuery<TEntity>().Where(filter));
        }

        /// <summary>Rows of a partition whose RowKey starts with the prefix.</summary>
        public static Task<IList<TEntity>> QueryPrefixAsync<TEntity>(CloudTable table, string partitionKey, string prefix)
            where TEntity : ITableEntity, new()
        {
            return QueryAsync<TEntity>(table, partitionKey, prefix, prefix.Substring(0, prefix.Length - 1) + (char)(prefix[prefix.Length - 1] + 1));
        }

        /// <summary>Runs the operations as one transaction; false if a row to insert exists already.</summary>
        public static async Task<bool> TryExecuteBatchAsync(CloudTable table, params TableOperation[] operations)
        {
            var batch = new TableBatchOperation();
            foreach (var operation in operations)
                batch.Add(operation);
            try
            {
                await table.ExecuteBatchAsync(batch).ConfigureAwait(false);
                return true;
            }
            catch (StorageException e) when (e.RequestInformation.HttpStatusCode == (int)HttpStatusCode.Conflict)
            {
                return false;
            }
        }

        /// <summary>Writes rows of one partition in transactions of at most 100 operations.</summary>
        public static async Task ExecuteInChunksAsync(CloudTable table, IEnumerable<TableOperation> operations)
        {
            foreach (var chunk in operations.Chunk(100))
            {
                var batch = new TableBatchOperation();
                foreach (var operation in chunk)
                    batch.Add(operation);
                await table.ExecuteBatchAsync(batch).ConfigureAwait(false);
            }
        }

        /// <summary>Deletes the entity; an entity that is gone already counts as deleted.</summary>
        public static async Task DeleteAsync(CloudTable table, ITableEntity entity)
        {
            if (entity == null)
                return;
            entity.ETag = "*";
            try
            {
                await table.ExecuteAsync(TableOperation.Delete(entity)).ConfigureAwait(false);
            }
            catch (StorageException e) when (e.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
            {
            }
        }
    }
}
