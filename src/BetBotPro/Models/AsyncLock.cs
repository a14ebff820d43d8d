/*
 * Serialises async callers with a one-slot semaphore: awaiting LockAsync takes the slot and
 * returns this object, whose Dispose releases it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BetBotPro.Models
{
    public class AsyncLock : IDisposable
    {
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async Task<AsyncLock> LockAsync()
        {
            await _semaphoreSlim.WaitAsync();
            return this;
        }

        public void Dispose()
        {
            _semaphoreSlim.Release();
        }
    }
}
