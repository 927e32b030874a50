/*
 * Runs a table query to the end, one segment per request, following continuation tokens and
 * collecting every entity into one list; onProgress receives each segment as it arrives.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Table;

namespace Jalbebex.Gizmo.Storage.Extensions
{
	public static class CloudTableExtensions
	{
		public static async Task<IList<TEntity>> ExecuteQueryAsync<TEntity>(this CloudTable table, TableQuery<TEntity> query, TableRequestOptions options = null, CancellationToken cancellationToken = default, System.Action<IEnumerable<TEntity>> onProgress = null)
			where TEntity : ITableEntity, new()
		{
			var results = new List<TEntity>();
			var token = default(TableContinuationToken);
			do
			{
				var segment = await table.ExecuteQuerySegmentedAsync(query, token, options, null, cancellationToken);
				// A null token marks the last segment; cancellation seen between segments returns
				// the partial list.
				token = segment.ContinuationToken;
				results.AddRange(segment);
				onProgress?.Invoke(segment.Results);
			}
			while (token != null && !cancellationToken.IsCancellationRequested);
			return results;
		}
	}
}
