using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Melvimex.Common.Utils
{
    /// <summary>
    /// Starts work after a delay, on the thread pool or on the context of the caller. Once the add-in
    /// is stopped (<see cref="SetStopped"/>), work whose delay runs out is no longer started.
    /// </summary>
    public static class TimerUtils
    {
        private static volatile bool _stopped;

        public static void SetStopped(bool stopped, ILogger logger)
        {
            _stopped = stopped;
            logger?.LogDebug("Delayed work {State}", stopped ? "stopped" : "resumed");
        }

        public static void DelayedStart(TimeSpan delay, Action work, ILogger logger = null)
        {
            DelayedStart(delay, () =>
            {
                work();
                return Task.CompletedTask;
            }, logger);
        }

        public static void DelayedStart(TimeSpan delay, Func<Task> work, ILogger logger = null)
        {
            Task.Delay(delay).ContinueWith(async _ =>
            {
                if (_stopped)
                {
                    return;
                }

                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, "Delayed work failed");
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs the work after the delay on the synchronization context that is current now (the UI
        /// thread, when called from it); without one, on the thread pool.
        /// </summary>
        public static void DelayedStartSyncContext(TimeSpan delay, Action work, ILogger logger = null)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                DelayedStart(delay, work, logger);
                return;
            }

            DelayedStart(delay, () => context.Post(_ =>
            {
                if (_stopped)
                {
                    return;
                }

                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, "Delayed work failed");
                }
            }, null), logger);
        }
    }
}
