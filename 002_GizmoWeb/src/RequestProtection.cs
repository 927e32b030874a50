/*
 * Lets one request through at a time using a one-slot semaphore, and bumps a nonce for each, so
 * every request between BeginRequest and EndRequest sees its own value: starting from nonce 0, the
 * first reads 1 and the second 2. Each BeginRequest must be followed by exactly one EndRequest, or
 * the next BeginRequest blocks. After Dispose both methods throw ObjectDisposedException.
 */
using System;
using System.Threading;

namespace Jalbebex.Gizmo.Web
{
    /// <summary>
    /// Manages protection data to thwart replay attacks.
    /// </summary>
    public sealed class RequestProtection : IDisposable
    {
        private readonly SemaphoreSlim semaphore;
        private bool isDisposed;

        public long Salt { get; }
        public long Nonce { get; private set; }

        public RequestProtection(long salt)
            : this(salt, 0)
        {
        }

        public RequestProtection(long salt, long nonce)
        {
            this.Salt = salt;
            this.Nonce = nonce;

            semaphore = new SemaphoreSlim(1);
        }

        public void Dispose()
        {
            if (isDisposed)
                return;

            semaphore.Dispose();

            isDisposed = true;
        }

        public void BeginRequest()
        {
            if (isDisposed)
                throw new ObjectDisposedException(GetType().FullName);

            semaphore.Wait();
            Nonce++;
        }

        public void EndRequest()
        {
            if (isDisposed)
                throw new ObjectDisposedException(GetType().FullName);

            semaphore.Release();
        }
    }
}
