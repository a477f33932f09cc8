using System;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace Melvimex.Common.Utils
{
    /// <summary>
    /// The context installed while the add-in handles a call from its host: it remembers the context
    /// that was current before (<see cref="Old"/>, the host's UI context when there is one), hands
    /// posted and sent work on to it, and lets code run a piece of work on it directly. Disposing it
    /// puts the old context back.
    /// </summary>
    public sealed class PumpingSynchronizationContext : SynchronizationContext, IDisposable
    {
        private readonly ILogger _logger;
        private bool _disposed;

        private PumpingSynchronizationContext(SynchronizationContext old, ILogger logger)
        {
            Old = old;
            _logger = logger;
        }

        /// <summary>
        /// The context that was current when this one was installed; null when there was none.
        /// </summary>
        public SynchronizationContext Old { get; }

        /// <summary>
        /// Installs a new pumping context on the current thread, on top of the current one.
        /// </summary>
        public static PumpingSynchronizationContext Create(ILogger logger)
        {
            var context = new PumpingSynchronizationContext(Current, logger);
            SetSynchronizationContext(context);
            return context;
        }

        /// <summary>
        /// Runs the work at once on this thread with the old context current, so that what the work
        /// posts goes to the host's context rather than to the pumping one.
        /// </summary>
        public static void RunOnOldSynchronizationContext(Action work)
        {
            RunOnOldSynchronizationContext<object>(() =>
            {
                work();
                return null;
            });
        }

        public static TResult RunOnOldSynchronizationContext<TResult>(Func<TResult> work)
        {
            if (!(Current is PumpingSynchronizationContext pumping))
            {
                return work();
            }

            SetSynchronizationContext(pumping.Old);
            try
            {
                return work();
            }
            finally
            {
                SetSynchronizationContext(pumping);
            }
        }

        /// <summary>
        /// Posts the work to run later on the host's context (the old one when a pumping context is
        /// current), each run under its own new pumping context as a host call is; with no context it
        /// runs on the thread pool. An exception of the work is logged.
        /// </summary>
        public static void PostOnUniqueContext(Action work, ILogger logger)
        {
            var target = Current is PumpingSynchronizationContext pumping ? pumping.Old : Current;
            SendOrPostCallback run = _ =>
            {
                using (Create(logger))
                {
                    try
                    {
                        work();
                    }
                    catch (Exception ex)
                    {
                        logger?.LogError(ex, "Work posted on a unique context failed");
                    }
                }
            };
            if (target != null)
            {
                target.Post(run, null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => run(null));
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (Old != null)
            {
                Old.Post(d, state);
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    d(state);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Work posted to the pumping context failed");
                }
            });
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Old != null)
            {
                Old.Send(d, state);
            }
            else
            {
                d(state);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Puts the old context back, if this one is still the current one.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (Current == this)
            {
                SetSynchronizationContext(Old);
            }
        }
    }
}
