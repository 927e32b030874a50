// Part of the stand-in for the cloud service "Gizmo": the Everywhere functions that EverywherePrivateService (004)
// calls, for sheets with their nodes and values, templates and sheet results.
// Reading needs an account of type Limited or higher; templates are changed from Standard on. Sheets and sheet results
// are their owner's, templates are read by the whole school; Extended and higher reach every item of the school.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;

using Jalbebex.Everywhere.Core.Payloads;
using Jalbebex.Everywhere.Core.Payloads.Models;
using Jalbebex.Gizmo.Storage;
using Jalbebex.Gizmo.Storage.Entities;
using Jalbebex.Gizmo.Storage.Models;
using Jalbebex.Gizmo.Web;
using Jalbebex.Gizmo.Web.Results.Errors;

namespace Jalbebex.Gizmo.Server
{
    public sealed class EverywhereController : GizmoController
    {
        public EverywhereController(GizmoStorage storage) : base(storage)
        {
        }

        #region Sheets

        [HttpPost("CreateSheet")]
        public async Task<IActionResult> CreateSheet()
        {
            var (payload, error) = await BeginAsync<CreateSheetRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (!Entity.IsValidKey(payload.SheetName))
                return new InvalidPayloadResult();

            var sheet = new Sheet { SchoolState = Caller.SchoolState, SchoolNumber = Caller.SchoolNumber, SheetId = Guid.NewGuid(), SheetName = payload.SheetName, OwnerAccountId = Caller.AccountId, Created = DateTime.UtcNow };
            var index = new SheetIndex { SchoolState = sheet.SchoolState, SchoolNumber = sheet.SchoolNumber, SheetId = sheet.SheetId, SheetName = sheet.SheetName };
            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.Sheets, TableOperation.Insert(new SheetEntity(sheet)), TableOperation.Insert(new SheetIndexEntity(index))))
                return new SheetNameAlreadyTakenResult();

            return Respond(new CreateSheetResponsePayload { SheetId = sheet.SheetId.Value });
        }

        [HttpPost("RenameSheet")]
        public async Task<IActionResult> RenameSheet()
        {
            var (payload, error) = await BeginAsync<RenameSheetRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (!Entity.IsValidKey(payload.NewSheetName))
                return new InvalidPayloadResult();
            var (entity, findError) = await FindSheetAsync(payload.SheetId);
            if (findError != null)
                return findError;

            var sheet = (Sheet)entity;
            if (sheet.SheetName == payload.NewSheetName)
                return Ok();
            var oldIndex = new SheetIndexEntity(new SheetIndex { SchoolState = sheet.SchoolState, SchoolNumber = sheet.SchoolNumber, SheetId = sheet.SheetId, SheetName = sheet.SheetName });
            ((ITableEntity)oldIndex).ETag = "*";
            sheet.SheetName = payload.NewSheetName;
            var newIndex = new SheetIndexEntity(new SheetIndex { SchoolState = sheet.SchoolState, SchoolNumber = sheet.SchoolNumber, SheetId = sheet.SheetId, SheetName = sheet.SheetName });
            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.Sheets, TableOperation.Replace(entity), TableOperation.Delete(oldIndex), TableOperation.Insert(newIndex)))
                return new SheetNameAlreadyTakenResult();
            return Ok();
        }

        /// <summary>Deletes the sheet with its nodes and the values of all students.</summary>
        [HttpPost("DeleteSheet")]
        public async Task<IActionResult> DeleteSheet()
        {
            var (payload, error) = await BeginAsync<DeleteSheetRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            var (entity, findError) = await FindSheetAsync(payload.SheetId);
            if (findError != null)
                return findError;

            var prefix = $"{payload.SheetId:N}{Entity.Separator}";
            await DeleteAllAsync(Storage.SheetNodes, await GizmoStorage.QueryPrefixAsync<DynamicTableEntity>(Storage.SheetNodes, PartitionKey, prefix));
            await DeleteAllAsync(Storage.SheetValues, await GizmoStorage.QueryPrefixAsync<DynamicTableEntity>(Storage.SheetValues, PartitionKey, prefix));
            await GizmoStorage.DeleteAsync(Storage.Sheets, new DynamicTableEntity(PartitionKey, string.Concat(Entity.Index, ((Sheet)entity).SheetName)));
            await GizmoStorage.DeleteAsync(Storage.Sheets, entity);
            return Ok();
        }

        [HttpGet("GetSheetList")]
        public async Task<IActionResult> GetSheetList()
        {
            var error = await AuthenticateAsync(AccountType.Limited, false);
            if (error != null)
                return error;

            var sheets = await GizmoStorage.QueryAsync<SheetEntity>(Storage.Sheets, PartitionKey, GizmoStorage.DataRowsFrom, GizmoStorage.DataRowsTo);
            return Respond(new GetSheetListResponsePayload
            {
                Sheets = sheets.Select(e => (Sheet)e).Where(s => MayAccess(s.OwnerAccountId)).Select(s => new SheetDescription { SheetId = s.SheetId.Value, SheetName = s.SheetName }).ToList()
            });
        }

        #endregion

        #region Sheet nodes and values

        [HttpPost("SaveSheetNodes")]
        public async Task<IActionResult> SaveSheetNodes()
        {
            var (payload, error) = await BeginAsync<SaveSheetNodesRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (payload.SheetNodes == null || payload.SheetNodes.Any(n => n?.NodeId == null))
                return new InvalidPayloadResult();
            var (_, findError) = await FindSheetAsync(payload.SheetId);
            if (findError != null)
                return findError;

            foreach (var node in payload.SheetNodes)
            {
                node.SchoolState = Caller.SchoolState;
                node.SchoolNumber = Caller.SchoolNumber;
                node.SheetId = payload.SheetId;
            }
            await GizmoStorage.ExecuteInChunksAsync(Storage.SheetNodes, payload.SheetNodes.Select(n => TableOperation.InsertOrReplace(new SheetNodeEntity(n))));
            return Ok();
        }

        [HttpPost("DeleteSheetNodes")]
        public async Task<IActionResult> DeleteSheetNodes()
        {
            var (payload, error) = await BeginAsync<DeleteSheetNodesRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (payload.SheetNodeIds == null)
                return new InvalidPayloadResult();
            var (_, findError) = await FindSheetAsync(payload.SheetId);
            if (findError != null)
                return findError;

            foreach (var nodeId in payload.SheetNodeIds)
                await GizmoStorage.DeleteAsync(Storage.SheetNodes, new DynamicTableEntity(PartitionKey, $"{payload.SheetId:N}{Entity.Separator}{nodeId:N}"));
            return Ok();
        }

        [HttpGet("LoadAllSheetNodes")]
        public async Task<IActionResult> LoadAllSheetNodes()
        {
            var sheetId = Guid.Empty;
            var error = await AuthenticateAsync(AccountType.Limited, false) ?? ReadGuidParameter("sheetId", out sheetId);
            if (error != null)
                return error;
            var (_, findError) = await FindSheetAsync(sheetId);
            if (findError != null)
                return findError;

            var nodes = await GizmoStorage.QueryPrefixAsync<SheetNodeEntity>(Storage.SheetNodes, PartitionKey, $"{sheetId:N}{Entity.Separator}");
            return Respond(new LoadAllSheetNodesResponsePayload { SheetId = sheetId, SheetNodes = nodes.Select(e => (SheetNode)e).ToArray() });
        }

        [HttpPost("SaveSheetValues")]
        public async Task<IActionResult> SaveSheetValues()
        {
            var (payload, error) = await BeginAsync<SaveSheetValuesRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (payload.StudentHash == null || payload.StudentHash.Length == 0 || payload.SheetValues == null || payload.SheetValues.Any(v => v?.NodeId == null))
                return new InvalidPayloadResult();
            var (_, findError) = await FindSheetAsync(payload.SheetId);
            if (findError != null)
                return findError;

            foreach (var value in payload.SheetValues)
            {
                value.SchoolState = Caller.SchoolState;
                value.SchoolNumber = Caller.SchoolNumber;
                value.SheetId = payload.SheetId;
                value.StudentHash = payload.StudentHash;
            }
            await GizmoStorage.ExecuteInChunksAsync(Storage.SheetValues, payload.SheetValues.Select(v => TableOperation.InsertOrReplace(new SheetValueEntity(v))));
            return Ok();
        }

        [HttpGet("LoadAllSheetValues")]
        public async Task<IActionResult> LoadAllSheetValues()
        {
            var sheetId = Guid.Empty;
            byte[] studentHash = null;
            var error = await AuthenticateAsync(AccountType.Limited, false) ?? ReadGuidParameter("sheetId", out sheetId) ?? ReadBase64Parameter("studentHash", out studentHash);
            if (error != null)
                return error;
            var (_, findError) = await FindSheetAsync(sheetId);
            if (findError != null)
                return findError;

            var values = await GizmoStorage.QueryPrefixAsync<SheetValueEntity>(Storage.SheetValues, PartitionKey, $"{sheetId:N}{Entity.Separator}{Base64.UrlEncode(studentHash)}{Entity.Separator}");
            return Respond(new LoadAllSheetValuesResponsePayload { SheetId = sheetId, StudentHash = studentHash, SheetValues = values.Select(e => (SheetValue)e).ToArray() });
        }

        #endregion

        #region Templates

        [HttpPost("CreateTemplate")]
        public async Task<IActionResult> CreateTemplate()
        {
            var (payload, error) = await BeginAsync<CreateTemplateRequestPayload>(AccountType.Standard);
            if (error != null)
                return error;
            if (!Entity.IsValidKey(payload.TemplateCategory) || !Entity.IsValidKey(payload.TemplateName))
                return new InvalidPayloadResult();

            var template = new Template { SchoolState = Caller.SchoolState, SchoolNumber = Caller.SchoolNumber, TemplateId = Guid.NewGuid(), TemplateCategory = payload.TemplateCategory, TemplateName = payload.TemplateName, OwnerAccountId = Caller.AccountId, Created = DateTime.UtcNow };
            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.Templates, TableOperation.Insert(new TemplateEntity(template)), TableOperation.Insert(IndexOf(template))))
                return new TemplateNameAlreadyTakenResult();

            return Respond(new CreateTemplateResponsePayload { TemplateId = template.TemplateId.Value });
        }

        [HttpPost("RenameTemplate")]
        public async Task<IActionResult> RenameTemplate()
        {
            var (payload, error) = await BeginAsync<RenameTemplateRequestPayload>(AccountType.Standard);
            if (error != null)
                return error;
            if (!Entity.IsValidKey(payload.NewTemplateName))
                return new InvalidPayloadResult();
            var (entity, findError) = await FindTemplateAsync(payload.TemplateId, true);
            if (findError != null)
                return findError;

            var template = (Template)entity;
            if (template.TemplateName == payload.NewTemplateName)
                return Ok();
            var oldIndex = IndexOf(template);
            ((ITableEntity)oldIndex).ETag = "*";
            template.TemplateName = payload.NewTemplateName;
            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.Templates, TableOperation.Replace(entity), TableOperation.Delete(oldIndex), TableOperation.Insert(IndexOf(template))))
                return new TemplateNameAlreadyTakenResult();
            return Ok();
        }

        [HttpPost("DeleteTemplate")]
        public async Task<IActionResult> DeleteTemplate()
        {
            var (payload, error) = await BeginAsync<DeleteTemplateRequestPayload>(AccountType.Standard);
            if (error != null)
                return error;
            var (entity, findError) = await FindTemplateAsync(payload.TemplateId, true);
            if (findError != null)
                return findError;

            await GizmoStorage.BlobOf(Storage.TemplateBlobs, PartitionKey, payload.TemplateId).DeleteIfExistsAsync();
            await GizmoStorage.DeleteAsync(Storage.Templates, IndexOf((Template)entity));
            await GizmoStorage.DeleteAsync(Storage.Templates, entity);
            return Ok();
        }

        [HttpGet("GetTemplateList")]
        public async Task<IActionResult> GetTemplateList()
        {
            var error = await AuthenticateAsync(AccountType.Limited, false);
            if (error != null)
                return error;

            var templates = await GizmoStorage.QueryAsync<TemplateEntity>(Storage.Templates, PartitionKey, GizmoStorage.DataRowsFrom, GizmoStorage.DataRowsTo);
            return Respond(new GetTemplateListResponsePayload
            {
                Templates = templates.Select(e => (Template)e).Select(t => new TemplateDescription { TemplateId = t.TemplateId.Value, TemplateCategory = t.TemplateCategory, TemplateName = t.TemplateName }).ToList()
            });
        }

        [HttpPost("SaveTemplate")]
        public async Task<IActionResult> SaveTemplate()
        {
            var (payload, error) = await BeginAsync<SaveTemplateRequestPayload>(AccountType.Standard);
            if (error != null)
                return error;
            if (payload.Content == null)
                return new InvalidPayloadResult();
            var (_, findError) = await FindTemplateAsync(payload.TemplateId, true);
            if (findError != null)
                return findError;

            await GizmoStorage.BlobOf(Storage.TemplateBlobs, PartitionKey, payload.TemplateId).UploadFromByteArrayAsync(payload.Content, 0, payload.Content.Length);
            return Ok();
        }

        /// <summary>Returns the template's content; none while it was never saved.</summary>
        [HttpGet("LoadTemplate")]
        public async Task<IActionResult> LoadTemplate()
        {
            var templateId = Guid.Empty;
            var error = await AuthenticateAsync(AccountType.Limited, false) ?? ReadGuidParameter("templateId", out templateId);
            if (error != null)
                return error;
            var (_, findError) = await FindTemplateAsync(templateId, false);
            if (findError != null)
                return findError;

            var content = await DownloadAsync(GizmoStorage.BlobOf(Storage.TemplateBlobs, PartitionKey, templateId));
            return Respond(new LoadTemplateResponsePayload { TemplateId = templateId, Content = content });
        }

        #endregion

        #region Sheet results

        [HttpPost("CreateSheetResult")]
        public async Task<IActionResult> CreateSheetResult()
        {
            var (payload, error) = await BeginAsync<CreateSheetResultRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (payload.StudentHash == null || payload.StudentHash.Length == 0 || payload.Year < 1 || payload.Year > 9999
                || payload.Month < 1 || payload.Month > 12 || string.IsNullOrEmpty(payload.Subject))
                return new InvalidPayloadResult();

            var sheetResult = new SheetResult
            {
                SchoolState = Caller.SchoolState,
                SchoolNumber = Caller.SchoolNumber,
                SheetResultId = Guid.NewGuid(),
                StudentHash = payload.StudentHash,
                Year = payload.Year,
                Month = payload.Month,
                Subject = payload.Subject,
                OwnerAccountId = Caller.AccountId,
                Created = DateTime.UtcNow
            };
            if (!await GizmoStorage.TryExecuteBatchAsync(Storage.SheetResults, TableOperation.Insert(new SheetResultEntity(sheetResult)), TableOperation.Insert(IndexOf(sheetResult))))
                return new SheetResultAlreadyExistsResult();

            return Respond(new CreateSheetResultResponsePayload { SheetResultId = sheetResult.SheetResultId.Value });
        }

        [HttpPost("SaveSheetResult")]
        public async Task<IActionResult> SaveSheetResult()
        {
            var (payload, error) = await BeginAsync<SaveSheetResultRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            if (payload.Content == null)
                return new InvalidPayloadResult();
            var (_, findError) = await FindSheetResultAsync(payload.SheetResultId);
            if (findError != null)
                return findError;

            await GizmoStorage.BlobOf(Storage.SheetResultBlobs, PartitionKey, payload.SheetResultId).UploadFromByteArrayAsync(payload.Content, 0, payload.Content.Length);
            return Ok();
        }

        /// <summary>Returns the sheet result's content; none while it was never saved.</summary>
        [HttpGet("LoadSheetResult")]
        public async Task<IActionResult> LoadSheetResult()
        {
            var sheetResultId = Guid.Empty;
            var error = await AuthenticateAsync(AccountType.Limited, false) ?? ReadGuidParameter("sheetResultId", out sheetResultId);
            if (error != null)
                return error;
            var (_, findError) = await FindSheetResultAsync(sheetResultId);
            if (findError != null)
                return findError;

            var content = await DownloadAsync(GizmoStorage.BlobOf(Storage.SheetResultBlobs, PartitionKey, sheetResultId));
            return Respond(new LoadSheetResultResponsePayload { SheetResultId = sheetResultId, Content = content });
        }

        [HttpPost("DeleteSheetResult")]
        public async Task<IActionResult> DeleteSheetResult()
        {
            var (payload, error) = await BeginAsync<DeleteSheetResultRequestPayload>(AccountType.Limited);
            if (error != null)
                return error;
            var (entity, findError) = await FindSheetResultAsync(payload.SheetResultId);
            if (findError != null)
                return findError;

            await GizmoStorage.BlobOf(Storage.SheetResultBlobs, PartitionKey, payload.SheetResultId).DeleteIfExistsAsync();
            await GizmoStorage.DeleteAsync(Storage.SheetResults, IndexOf((SheetResult)entity));
            await GizmoStorage.DeleteAsync(Storage.SheetResults, entity);
            return Ok();
        }

        /// <summary>Lists the caller's sheet results of a student, read through the student's index rows.</summary>
        [HttpGet("GetSheetResultList")]
        public async Task<IActionResult> GetSheetResultList()
        {
            byte[] studentHash = null;
            var error = await AuthenticateAsync(AccountType.Limited, false) ?? ReadBase64Parameter("studentHash", out studentHash);
            if (error != null)
                return error;

            var indexes = await GizmoStorage.QueryPrefixAsync<SheetResultIndexEntity>(Storage.SheetResults, PartitionKey, $"{Entity.Index}{Base64.UrlEncode(studentHash)}{Entity.Separator}");
            var results = new List<SheetResultDescription>();
            foreach (var index in indexes.Select(e => (SheetResultIndex)e))
            {
                var entity = await GizmoStorage.RetrieveAsync<SheetResultEntity>(Storage.SheetResults, PartitionKey, $"{index.SheetResultId:N}");
                if (entity != null && MayAccess(((SheetResult)entity).OwnerAccountId))
                    results.Add(new SheetResultDescription { SheetResultId = index.SheetResultId.Value, Year = index.Year.Value, Month = index.Month.Value, Subject = index.Subject });
            }
            return Respond(new GetSheetResultListResponsePayload { SheetResults = results });
        }

        #endregion

        #region Helpers

        /// <summary>Authenticates a changing call and reads its payload.</summary>
        private async Task<(TPayload payload, IActionResult error)> BeginAsync<TPayload>(AccountType minimumType)
            where TPayload : class, new()
        {
            var error = await AuthenticateAsync(minimumType, true);
            return error != null ? (null, error) : await ReadPayloadAsync<TPayload>();
        }

        private async Task<(SheetEntity entity, IActionResult error)> FindSheetAsync(Guid sheetId)
        {
            var entity = await GizmoStorage.RetrieveAsync<SheetEntity>(Storage.Sheets, PartitionKey, $"{sheetId:N}");
            if (entity == null)
                return (null, new SheetNotFoundResult());
            return MayAccess(((Sheet)entity).OwnerAccountId) ? (entity, null) : (null, new AccountTypeNotSufficientResult());
        }

        private async Task<(TemplateEntity entity, IActionResult error)> FindTemplateAsync(Guid templateId, bool isChange)
        {
            var entity = await GizmoStorage.RetrieveAsync<TemplateEntity>(Storage.Templates, PartitionKey, $"{templateId:N}");
            if (entity == null)
                return (null, new TemplateNotFoundResult());
            return !isChange || MayAccess(((Template)entity).OwnerAccountId) ? (entity, null) : (null, new AccountTypeNotSufficientResult());
        }

        private async Task<(SheetResultEntity entity, IActionResult error)> FindSheetResultAsync(Guid sheetResultId)
        {
            var entity = await GizmoStorage.RetrieveAsync<SheetResultEntity>(Storage.SheetResults, PartitionKey, $"{sheetResultId:N}");
            if (entity == null)
                return (null, new SheetResultNotFoundResult());
            return MayAccess(((SheetResult)entity).OwnerAccountId) ? (entity, null) : (null, new AccountTypeNotSufficientResult());
        }

        private static TemplateIndexEntity IndexOf(Template template)
        {
            return new TemplateIndexEntity(new TemplateIndex { SchoolState = template.SchoolState, SchoolNumber = template.SchoolNumber, TemplateId = template.TemplateId, TemplateCategory = template.TemplateCategory, TemplateName = template.TemplateName });
        }

        private static SheetResultIndexEntity IndexOf(SheetResult sheetResult)
        {
            return new SheetResultIndexEntity(new SheetResultIndex { SchoolState = sheetResult.SchoolState, SchoolNumber = sheetResult.SchoolNumber, SheetResultId = sheetResult.SheetResultId, StudentHash = sheetResult.StudentHash, Year = sheetResult.Year, Month = sheetResult.Month, Subject = sheetResult.Subject });
        }

        private static async Task DeleteAllAsync(CloudTable table, IEnumerable<DynamicTableEntity> entities)
        {
            foreach (var entity in entities)
                entity.ETag = "*";
            await GizmoStorage.ExecuteInChunksAsync(table, entities.Select(TableOperation.Delete));
        }

        private static async Task<byte[]> DownloadAsync(CloudBlockBlob blob)
        {
            if (!await blob.ExistsAsync())
                return null;
            using (var stream = new MemoryStream())
            {
                await blob.DownloadToStreamAsync(stream);
                return stream.ToArray();
            }
        }

        #endregion
    }
}
