/*
 * Funnels calls into the add-in through WrapImpl, which refuses work once stopped or while events
 * are skipped, then probes or holds one static lock. The public entry points differ only in the
 * flags they pass. NoWaitCall and WaitCall release the lock right after getting it and rethrow
 * errors. WrapCall keeps the lock for the whole call, installs a pumping synchronization context,
 * runs queued plugin items first, and swallows errors after logging them. SetStopped and
 * SkipAllEvents flip the shared volatile flags that WrapImpl checks first.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using ILogger = Melvimex.Common.Interfaces.ILogger;
using Thread = System.Threading.Thread;

namespace Melvimex.Internal.Utils
{
    public static class AddinCallWrapper
    {
        /// <summary>
        /// One lock for the whole process, shared by every WrapImpl call; only WrapCall-style calls
        /// keep it held while the delegate runs.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// Set by SkipAllEvents; while true, WrapImpl returns default unless forceWork is passed.
        /// </summary>
        private static volatile bool _skip;
        /// <summary>
        /// Once set, nothing in this class clears it, so every later WrapImpl call returns default.
        /// </summary>
        private static volatile bool _stopped;

        public static bool Stopped => _stopped;

        /// <summary>
        /// Calls Action wrapped with try-catch logging any errors
        /// Result True/False whenever action was executed fully or error occured
        /// </summary>
        public static bool TryExecute(Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception ex)
            {
				MelvimexCore.Get<ILogger>().LogException(ex);
            }

            return false;
        }

        public static void TryRunOnBackgroundThread(Action call)
        {
            try
            {
                // Exceptions thrown by call happen on the new thread, outside this try, which only
                // covers creating and starting the thread.
                var syncThread = new Thread(() =>
                {
	                // -- Set synchronization context to null
	                // -- Otherwise thread will run in the context of the other thread and block it in case of parallel running.
                    SynchronizationContext.SetSynchronizationContext(null!);
                    // A background thread does not keep the process alive after the foreground
                    // threads end.
                    Thread.CurrentThread.IsBackground = true;

                    call();
                });
                syncThread.Start();
            }
            catch (Exception ex)
            {
	            MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        /// <summary>
        /// Calls Action wrapped with locking, assuming any call to addin object is locked
        /// We cannot wait until lock is obtained
        /// </summary>
        public static void NoWaitCall(Action call)
        {
            if (call != null)
            {
                // With waitLock false, TryEnter does not wait, and returnLock releases any lock it
                // did get, so call runs whether or not the lock was free; its exceptions propagate
                // to the caller.
                WrapImpl<object>(() => { call(); return null; }, true, true, true, false);
            }
        }

        public static void SetStopped()
        {
            _stopped = true;
            TimerUtils.SetStopped(true, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        /// <summary>
        /// Skip all events. Returned object should be disposed to remove skip.
        /// </summary>
        /// <returns></returns>
        public static IDisposable SkipAllEvents()
        {
            // Nested SkipAllEvents calls get a no-op disposable, so only disposing the outermost
            // one clears the flag.
            if (!_skip)
            {
                _skip = true;
                return new DisposableAction<bool>(_skip, _ => _skip = false);
            }

            return new DisposableAction<bool>(false, _ => { });
        }

        /// <summary>
        /// Calls Action wrapped with locking, therefore call may wait until lock obtained
        /// </summary>
        public static void WaitCall(Action call, bool forceWork = false)
        {
            if (call != null)
            {
                // Waits up to 2000 ms for the lock and logs "Waiting for lock" on timeout, but
                // releases it at once and runs call either way; forceWork bypasses the skip flag
                // but not the stopped flag.
                WrapImpl<object>(() => { call(); return null; }, true, true, true, forceWork: forceWork);
            }
        }

        /// <summary>
        /// Calls Func with locking, therefore call may wait until lock obtained
        /// </summary>
        public static T WaitCall<T>(Func<T> call)
        {
            if (call != null)
            {
                return WrapImpl(() => call(), true, true, true);
            }

            return default(T);
        }

        public static void WrapCall(Action call)
        {
            if (call != null)
            {
                // Only this entry point keeps the lock during call and pumps the context; a lock
                // timeout logs Fatal and skips the call, and exceptions are logged and swallowed.
                WrapImpl<object>(() => { call(); return null;}, false, false, false);
            }
        }

        private static T WrapImpl<T>(Func<T> call, bool lockOnly = false, bool returnLock = false, bool reThrow = false, bool waitLock = true, bool forceWork = false)
        {
            try
            {
                // Checked before any locking, so a stopped or skipping wrapper never blocks; for
                // example, _skip true with forceWork false logs the reason and returns default.
                if (_stopped || (_skip && !forceWork))
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"WrapImpl cannot proceed with call {call}, since: _stopped={_stopped}, _skip={_skip}, forceWork={forceWork}. StackTrace:{Environment.StackTrace}", ELogLevel.Info);
                    return default(T);
                }

                PumpingSynchronizationContext ctx = null;
                var lockTaken = false;

                try
                {
                    // A nested call on a thread that already holds the lock skips acquisition and
                    // leaves lockTaken false, so only the outermost call exits the Monitor.
                    if (!Monitor.IsEntered(_locker))
                    {
	                    Monitor.TryEnter(_locker, waitLock ? 2000 : 0, ref lockTaken);

	                    if (!lockTaken && waitLock)
	                    {
		                    MelvimexCore.Get<ILogger>().LogMessage("Waiting for lock", ELogLevel.Info);
	                    }

	                    if (returnLock && lockTaken)
	                    {
		                    Monitor.Exit(_locker);
		                    lockTaken = false;
	                    }

	                    // Only reached with returnLock false; with returnLock true, a failed
	                    // acquisition is not an error.
	                    if (!returnLock && !lockTaken)
	                    {
		                    MelvimexCore.Get<ILogger>().LogMessage("Lock failed", ELogLevel.Fatal);
		                    return default(T);
	                    }
                    }

                    if (!lockOnly)
                    {
                        ctx = PumpingSynchronizationContext.Create(MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
                        var pluginCaller = MelvimexCore.Get<IPluginCaller>();
                        pluginCaller?.UpdateCurrentWindow();
                        pluginCaller?.RunQueuedItems();
                    }

                    return call();
                }
                finally
                {
                    try
                    {
                        // The context is disposed before the lock is released, and the nested
                        // finally still releases the lock if Dispose throws.
                        ctx?.Dispose();
                    }
                    finally
                    {
                        if (lockTaken)
                        {
							Monitor.Exit(_locker);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                var logger = MelvimexCore.Get<ILogger>();

                if (logger != null)
                {
                    logger.LogException(ex);
                }
                else
                {
                    // -- Emergency last minute try to record any errors
                    try
                    {
                        // When no logger is registered, the error is appended as a timestamped
                        // line to a file in the temp folder; any failure while writing it is
                        // ignored.
                        var file = Path.Combine(Path.GetTempPath(), "melvimex.emergency.errors.log");

                        File.AppendAllText(file, DateTime.Now.ToString("g") + " - " + ex + "\r\n");
                    }
                    catch
                    {
                        // ignored
                    }
                }
                
                // A bare throw keeps the original stack trace; without reThrow, execution falls
                // through to return default.
                if (reThrow)
                  throw;
            }

            return default(T);
        }
    }
}
