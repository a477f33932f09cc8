/*
 * Runs callers' delegates through a gate built on one static lock and two global flags. WrapImpl
 * refuses every call once SetStopped has run, and refuses it while a SkipAllEvents scope is open
 * unless forceWork is set. WrapCall holds the lock across the call and first pumps the plug-in
 * caller's queued work under a PumpingSynchronizationContext. WaitCall and NoWaitCall only use the
 * lock to wait for, or check, a running holder, then release it before calling. Failures are
 * logged, and the Wait variants rethrow them.
 */
using System;
using System.IO;
using System.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.Utils
{
  public static class AddinCallWrapper
  {
    /// <summary>
    /// Shared by every wrapper; a thread that already holds it skips acquiring it again, so nested
    /// wrapped calls do not block themselves.
    /// </summary>
    private static readonly object _locker = new object();

    private static volatile bool _skip;
    private static volatile bool _stopped;

    public static bool Stopped
    {
      get
      {
        return _stopped;
      }
    }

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
        // The catch covers only creating and starting the thread; the call runs later on the new
        // thread, which has no synchronization context and is marked background.
        Thread thread = new Thread(() =>
        {
          SynchronizationContext.SetSynchronizationContext(null);
          Thread.CurrentThread.IsBackground = true;
          call();
        });
        thread.Start();
      }
      catch (Exception ex)
      {
        MelvimexCore.Get<ILogger>().LogException(ex);
      }
    }

    public static void NoWaitCall(Action call)
    {
      if (call != null)
      {
        WrapImpl(() =>
        {
          call();
          return (object)null;
        }, lockOnly: true, returnLock: true, reThrow: true, waitLock: false);
      }
    }

    public static void SetStopped()
    {
      _stopped = true;
      TimerUtils.Stopped = true;
    }

    /// <summary>
    /// Nested scopes get a no-op disposable, so only the outermost scope's action clears _skip and
    /// inner scopes cannot reopen events early.
    /// </summary>
    public static IDisposable SkipAllEvents()
    {
      if (_skip)
      {
        return new DisposableAction<bool>(false, x => { });
      }

      _skip = true;
      return new DisposableAction<bool>(_skip, x => _skip = false);
    }

    public static void WaitCall(Action call, bool forceWork = false)
    {
      if (call != null)
        WrapImpl(() =>
        {
          call();
          return (object)null;
        }, lockOnly: true, returnLock: true, reThrow: true, waitLock: true, forceWork);
    }

    public static T WaitCall<T>(Func<T> call)
    {
      if (call != null)
      {
        return WrapImpl(() => call(), lockOnly: true, returnLock: true, reThrow: true);
      }

      return default(T);
    }

    public static void WrapCall(Action call)
    {
      if (call != null)
        WrapImpl(() =>
       {
         call();
         return (object)null;
       }, lockOnly: false, returnLock: false, reThrow: false);
    }

    private static T WrapImpl<T>(Func<T> call, bool lockOnly = false, bool returnLock = false, bool reThrow = false, bool waitLock = true, bool forceWork = false)
    {
      try
      {
        // forceWork bypasses only the skip scope, never the stopped flag.
        if (_stopped || (_skip && !forceWork))
        {
          MelvimexCore.Get<ILogger>().LogMessage($"WrapImpl cannot proceed with call {call}, since: _stopped={_stopped}, _skip={_skip}, forceWork={forceWork}. StackTrace:{Environment.StackTrace}");
          return default(T);
        }
        IDisposable contextHandler = null;
        bool lockTaken = false;
        try
        {
          if (!Monitor.IsEntered(_locker))
          {
            // Waits up to 2000 ms when waitLock is set, otherwise tries only once, so NoWaitCall
            // never blocks here.
            Monitor.TryEnter(_locker, (waitLock) ? 2000 : 0, ref lockTaken);
            if (!lockTaken && waitLock)
            {
              MelvimexCore.Get<ILogger>().LogMessage($"Waiting for lock");
            }
            {
              // With returnLock the lock acts only as a barrier: it is released at once, and the
              // call runs even when the wait timed out.
              if (returnLock && lockTaken)
              {
                Monitor.Exit(_locker);
                lockTaken = false;
              }
              // WrapCall is the only caller without returnLock, so it gives up with default(T)
              // when the lock stays busy for 2 s.
              if (!returnLock && !lockTaken)
              {
                MelvimexCore.Get<ILogger>().LogMessage($"Lock failed", ELogLevel.Error);
                return default(T);
              }
            }
          }
          if (!lockOnly)
          {
            // Only WrapCall gets here; the context stays installed for the call and is disposed in
            // the finally below.
            contextHandler = PumpingSynchronizationContext.Create();
            IPluginCaller pluginCaller = MelvimexCore.Get<IPluginCaller>();
            if (pluginCaller != null)
            {
              pluginCaller.UpdateCurrentWindow();
              pluginCaller.RunQueuedItems();
            }
          }
          return call();
        }
        finally
        {
          try
          {
            if (contextHandler != null)
            {
              contextHandler.Dispose();
            }
          }
          finally
          {
            // The nested finally releases the lock even if disposing the context throws.
            if (lockTaken)
            {
              Monitor.Exit(_locker);
            }
          }
        }
      }
      catch (Exception ex)
      {
        ILogger logger = MelvimexCore.Get<ILogger>();
        if (logger != null)
        {
          logger.LogException(ex);
        }
        else
        {
          try
          {
            // Fallback when no logger is registered; any failure writing this file is swallowed,
            // so the original exception still reaches the reThrow check.
            string errorLogPath = Path.Combine(Path.GetTempPath(), "melvimex.emergency.errors.log");
            File.AppendAllText(errorLogPath, DateTime.Now.ToString("g") + " - " + ex + "\r\n");
          }
          catch { }
        }

        if (reThrow)
        {
          // A bare throw keeps the original stack trace; WrapCall sets reThrow to false and gets
          // default(T) instead.
          throw;
        }
      }
      return default(T);
    }
  }
}
