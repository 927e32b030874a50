/*
 * Gathers every blob under a directory, nested ones included, one segment per request, following
 * continuation tokens until none remain or cancellation is seen.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Jalbebex.Gizmo.Storage.Extensions
{
	public static class CloudBlobDirectoryExtensions
	{
		public static async Task<IList<IListBlobItem>> ListBlobsAsync(this CloudBlobDirectory blobDirectory, BlobRequestOptions options = null, CancellationToken cancellationToken = default, System.Action<IEnumerable<IListBlobItem>> onProgress = null)
		{
			List<IListBlobItem> items = new List<IListBlobItem>();
			BlobContinuationToken continuationToken = null;
			do
			{
				// Passing true flattens the listing, so sub-directory contents come back as blobs,
				// not directory entries.
				var response = await blobDirectory.ListBlobsSegmentedAsync(true, BlobListingDetails.None, null, continuationToken, options, null, cancellationToken);
				continuationToken = response.ContinuationToken;
				items.AddRange(response.Results);
				onProgress?.Invoke(response.Results);
			}
			while (continuationToken != null && !cancellationToken.IsCancellationRequested);
			return items;
		}
	}
}
