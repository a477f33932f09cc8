/*
 * Runs a dedicated STA thread with a WPF dispatcher and marshals work onto it, or onto the host's
 * native UI context when running inside a COM plugin. Initialize must run first: it starts the
 * thread and waits until the thread's synchronization context is stored, and until then every
 * OnMelvimexUIThread call does nothing and returns default. Each call wraps its delegate in a
 * StateObject, which SendTheWork either runs inline or posts to the dispatcher and then blocks on
 * a per-call event until the work finishes. Exceptions thrown by the work are captured, rethrown
 * on the caller and logged, never propagated. Thread-local flags let a calling thread force inline
 * execution or mark a native context.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Legacy;

namespace Melvimex.Internal
{
    /// <summary>
    /// Owns the UI thread and its synchronization context; disposing shuts that thread down.
    /// </summary>
    public class MelvimexUIControllerBase : IDisposable
    {
        /// <summary>
        /// Not used for waiting; each posted call gets its own event in SendTheWork, so one
        /// caller's reset cannot hide another caller's signal.
        /// </summary>
        private readonly ManualResetEvent _isSomethingFinished = new ManualResetEvent(false);
        /// <summary>
        /// Thread-local, so each calling thread has its own flags and callback, set by
        /// RunOnThisThread and OnNativeUIThread.
        /// </summary>
        private readonly ThreadLocal<Action> _runBeforeShow = new ThreadLocal<Action>(() => null);
        private readonly ThreadLocal<bool> _runOnNativeContext = new ThreadLocal<bool>(() => false);
        private readonly ThreadLocal<bool> _runOnThisThread = new ThreadLocal<bool>(() => false);
        private SynchronizationContext _syncContext;
        private Thread _uiThread;

        public MelvimexUIControllerBase()
        {
        }

        /// <summary>
        /// Posts InvokeShutdown with forceUi so it runs on the UI thread, where CurrentDispatcher
        /// is that thread's dispatcher, and waits for it. If the thread has not ended within 500
        /// ms, it is aborted.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_uiThread != null)
            {
                OnMelvimexUIThread(() => Dispatcher.CurrentDispatcher.InvokeShutdown(), true);
                if (!_uiThread.Join(TimeSpan.FromMilliseconds(500)))
                    _uiThread.Abort();
                _uiThread = null;
            }

            _syncContext = null;
        }

        public void Initialize()
        {
            // The event makes Initialize block until _syncContext is assigned on the new thread,
            // so CanSend is true once this method returns.
            using (var startEvent = new AutoResetEvent(false))
            {
                _uiThread = new Thread(() =>
                {
                    //things that should run on the ui thread
                    _syncContext = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
                    SynchronizationContext.SetSynchronizationContext(_syncContext);

                    startEvent.Set();
                    // Blocks, pumping messages, until the dispatcher is shut down by Dispose.
                    Dispatcher.Run();
                    //uithread has finished
                });

                // STA apartment state is required for WPF and Windows Forms UI on this thread.
                _uiThread.SetApartmentState(ApartmentState.STA);
                _uiThread.Name = "Melvimex UI";
                _uiThread.Start();
                startEvent.WaitOne();
                MelvimexCore
                    .Get<ILogger>()
                    .LogMessage($"UI thread started with id {_uiThread.ManagedThreadId}",
                                ELogLevel.Information);
            }
        }

        /// <summary>
        /// Makes later calls from this thread run inline and invokes runBeforeShow before each one.
        /// The callback given to the returned object sets both values back to false and null rather
        /// than to their earlier values.
        /// </summary>
        public IDisposable RunOnThisThread(Action runBeforeShow)
        {
            _runOnThisThread.Value = true;
            _runBeforeShow.Value = runBeforeShow;
            return new DisposableAction<bool>(true, b =>
            {
                _runOnThisThread.Value = false;
                _runBeforeShow.Value = null;
            });
        }

        /// <summary>
        /// Off the UI thread, asks the plugin caller for the current window and tells it whether a
        /// native or existing synchronization context is present. On the UI thread, or if anything
        /// throws, it returns a zero handle.
        /// </summary>
        protected IWin32Window GetParent()
        {
            try
            {
                if (!IsUIThread())
                {
                    var caller = MelvimexCore.Get<IPluginCaller>();
                    return caller.GetCurrentWindow(_runOnNativeContext.Value || HasSyncContext());
                }

                return new WindowHandle {Handle = IntPtr.Zero};
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
                return new WindowHandle {Handle = IntPtr.Zero};
            }
        }

        protected bool IsNativePossible()
        {
            var ctx = SynchronizationContext.Current;
            if (ctx is PumpingSynchronizationContext)
                //We are running inside an COM plugin and are able to spawn a UI in place of this plugin
                return true;

            return false;
        }

        /// <summary>
        /// Requires Initialize to have run, because _uiThread is null before that and is
        /// dereferenced here.
        /// </summary>
        protected bool IsUIThread()
            => Thread.CurrentThread.ManagedThreadId == _uiThread.ManagedThreadId;

        /// <summary>
        /// Sets the native flag so GetParent on this thread sees a native context while the work
        /// runs. The finally block restores the previous value, so nested calls leave the outer
        /// state intact. The generic overload below does not set the flag.
        /// </summary>
        protected void OnNativeUIThread(Action work)
        {
            var old = _runOnNativeContext.Value;
            try
            {
                _runOnNativeContext.Value = true;
                PumpingSynchronizationContext.RunOnOldSynchronizationContext(work);
            }
            finally
            {
                _runOnNativeContext.Value = old;
            }
        }

        protected TResult OnNativeUIThread<TResult>(Func<TResult> work)
            => PumpingSynchronizationContext.RunOnOldSynchronizationContext(work);

        [Obsolete("Use IApplicationHost.Run<TService>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. This uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        protected void OnUIThread(Action work)
        {
            // WrapWork logs exceptions inside the delegate, so they never reach the Error path of
            // SendTheWork. A failing function therefore yields default.
            if (IsNativePossible())
                //We are running inside an COM plugin and are able to spawn a UI in place of this plugin
                OnNativeUIThread(WrapWork(work));
            else
                OnMelvimexUIThread(WrapWork(work));
        }

        [Obsolete("Use IApplicationHost.Run<TService, TResponse>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. This uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        protected TResult OnUIThread<TResult>(Func<TResult> work)
        {
            if (IsNativePossible())
                //We are running inside an COM plugin and are able to spawn a UI in place of this plugin
                return OnNativeUIThread(WrapWork(work));

            return OnMelvimexUIThread(WrapWork(work));
        }

        /// <summary>
        /// Does nothing before Initialize. An exception from the work is rethrown by SendTheWork
        /// and logged here.
        /// </summary>
        protected void OnMelvimexUIThread(Action work, bool forceUi = false)
        {
            if (CanSend())
            {
                try
                {
                    var data = new StateObject<object>
                    {
                        action = work
                    };
                    SendTheWork(data, forceUi);
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }
        }

        /// <summary>
        /// Returns default if the controller is not initialized or the work threw, because
        /// ReturnValue is then never assigned.
        /// </summary>
        protected TResult OnMelvimexUIThread<TResult>(Func<TResult> work, bool forceUi = false)
        {
            TResult res = default;
            if (CanSend())
            {
                var data = new StateObject<TResult>
                {
                    function = work
                };
                try
                {
                    SendTheWork(data, forceUi);
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }

                res = data.ReturnValue;
            }

            return res;
        }

        /// <summary>
        /// DoWork catches the work's exceptions, so IsFinished and the event are always set.
        /// IsFinished is set first so a waiter woken by the event sees it as true.
        /// </summary>
        private static void DoSendPostWork(object state)
        {
            if (state is IStateObject dataToSend)
            {
                dataToSend.DoWork();
                dataToSend.IsFinished = true;
                dataToSend.WaitEvent?.Set();
            }
        }

        /// <summary>
        /// A PumpingSynchronizationContext counts only when it wraps an older context. Any other
        /// non-null context counts as usable.
        /// </summary>
        private static bool HasSyncContext()
        {
            if (SynchronizationContext.Current == null)
            {
                return false;
            }

            if (SynchronizationContext.Current is PumpingSynchronizationContext psc)
            {
                return psc.Old != null;
            }

            return true;
        }

        /// <summary>
        /// True when the caller is the UI thread, has called RunOnThisThread, or already has a
        /// synchronization context. In any of these cases the work runs inline instead of being
        /// posted.
        /// </summary>
        private bool CanRunOnCurrentThread()
        {
            if (IsUIThread())
            {
                return true;
            }

            if (_runOnThisThread.Value)
            {
                return true;
            }

            if (HasSyncContext())
            {
                return true;
            }

            return false;
        }

        private bool CanSend()
            => _syncContext != null;

        private void SendTheWork(IStateObject data, bool forceUi = false)
        {
            if (!CanSend())
                return;

            // With forceUi the work is always posted, even if it could run inline. Example: a
            // thread-pool thread with no context posts the work and blocks in WaitForState until
            // DoSendPostWork sets the event.
            if (CanRunOnCurrentThread() && !forceUi)
            {
                // Only the inline path runs the caller's thread-local runBeforeShow callback.
                _runBeforeShow.Value?.Invoke();
                DoSendPostWork(data);
            }
            else
            {
                data.WaitEvent = new ManualResetEvent(false);
                _syncContext.Post(DoSendPostWork, data);
                WaitForState(data);
            }

            // Rethrows the captured exception on the calling thread, whichever path ran the work.
            if (data.Error != null)
                throw data.Error;
        }

        /// <summary>
        /// The event is set only after IsFinished, so normally a single wait ends the loop. The
        /// sleep covers a wakeup that sees IsFinished still false.
        /// </summary>
        private void WaitForState(IStateObject data)
        {
            while (!data.IsFinished)
            {
                data.WaitEvent.WaitOne();
                // The event belongs to this call alone; it is reset once the work has finished,
                // otherwise sleep 1 ms and check again.
                if (data.IsFinished)
                {
                    data.WaitEvent.Reset();
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }

        private Action WrapWork(Action work)
          => () =>
          {
              try
              {
                  work();
              }
              catch (Exception ex)
              {
                  MelvimexCore.Get<ILogger>().LogException(ex);
              }
          };

        private Func<TResult> WrapWork<TResult>(Func<TResult> work)
          => () =>
          {
              try
              {
                  return work();
              }
              catch (Exception ex)
              {
                  MelvimexCore.Get<ILogger>().LogException(ex);
                  return default;
              }
          };

        protected class WindowHandle : IWin32Window
        {
            #region IWin32Window Members

            public IntPtr Handle { get; set; }

            #endregion
        }


        /// <summary>
        /// If both action and function are set, action wins and ReturnValue stays default. The
        /// finished flag is volatile because it is written on the UI thread and read on the waiting
        /// thread.
        /// </summary>
        private class StateObject<T> : IStateObject
        {
            private volatile bool _isFinished;
            public Action action { get; set; }
            public Exception Error { get; set; }
            public Func<T> function { get; set; }

            public bool IsFinished
            {
                get => _isFinished;
                set => _isFinished = value;
            }

            public T ReturnValue { get; set; }
            public ManualResetEvent WaitEvent { get; set; }

            public void DoWork()
            {
                try
                {
                    if (action != null)
                        action();
                    else if (function != null)
                        ReturnValue = function();
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
        }

        private interface IStateObject
        {
            Exception Error { get; set; }
            bool IsFinished { get; set; }
            ManualResetEvent WaitEvent { get; set; }

            void DoWork();
        }
    }

    /// <summary>
    /// Forwards the one settings call to the IUIController that is resolved when the facade is
    /// created.
    /// </summary>
    [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
    internal class MelvimexUIControllerFacade : IUIControllerFacade
    {
        private readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();
        public void ShowGeneralSettingsDialog() => _melvimexUIController.ShowGeneralSettingsDialog();
    }

}
