namespace Melvimex.Common.Utils
{
    #region References
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    #endregion

    /// <summary>
    /// A lock that can be awaited and held across awaits. Lock and LockAsync give an UnLocker that
    /// releases the lock when disposed; with a timeout, HasLock tells whether it was taken.
    /// </summary>
    public class SimpleAsyncLock
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public UnLocker Lock()
        {
            _semaphore.Wait();
            return new UnLocker(_semaphore, true);
        }

        public UnLocker Lock(TimeSpan timeout)
        {
            return new UnLocker(_semaphore, _semaphore.Wait(timeout));
        }

        public async Task<UnLocker> LockAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            return new UnLocker(_semaphore, true);
        }

        public async Task<UnLocker> LockAsync(TimeSpan timeout)
        {
            bool hasLock = await _semaphore.WaitAsync(timeout).ConfigureAwait(false);
            return new UnLocker(_semaphore, hasLock);
        }

        public sealed class UnLocker : IDisposable
        {
            private SemaphoreSlim _semaphore;

            internal UnLocker(SemaphoreSlim semaphore, bool hasLock)
            {
                HasLock = hasLock;
                _semaphore = hasLock ? semaphore : null;
            }

            public bool HasLock { get; }

            public void Dispose()
            {
                // Released once only, however often Dispose is called.
                Interlocked.Exchange(ref _semaphore, null)?.Release();
            }
        }
    }
}
