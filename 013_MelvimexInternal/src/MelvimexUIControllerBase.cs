/*
 * Runs a dedicated STA thread with its own WPF Dispatcher and lets callers hand work to it
 * synchronously. Initialize must run first: until it has captured the thread's synchronization
 * context, every OnMelvimexUIThread call does nothing and returns default. SendTheWork runs the
 * work inline when the caller is the UI thread, was flagged through RunOnThisThread, or already
 * has a synchronization context. Otherwise it posts the work to the UI thread and blocks until it
 * finishes. Exceptions thrown by the work are captured in the state object, rethrown on the
 * caller's side and then logged, so callers of OnMelvimexUIThread never see them.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Utils;

namespace Melvimex.Internal
{
    public class MelvimexUIControllerBase : IDisposable
    {
        /// <summary>
        /// Shutdown is sent with forceUi so that it is posted and runs on the UI thread, where
        /// Dispatcher.CurrentDispatcher is that thread's dispatcher. The thread then gets 500 ms to
        /// leave Dispatcher.Run before it is aborted.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_uiThread != null)
            {
                OnMelvimexUIThread(delegate
                {
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }, true);

                if (!_uiThread.Join(TimeSpan.FromMilliseconds(500)))
                {
                    _uiThread.Abort();
                }

                _uiThread = null;
            }

            // Clearing the context makes CanSend false, so later calls become no-ops that return
            // default.
            _syncContext = null;
        }

        public void Initialize()
        {
            // Initialize blocks on this event until the new thread has stored _syncContext, so
            // CanSend is already true when Initialize returns. The event is disposed on return,
            // after Set has run.
            using var startEvent = new AutoResetEvent(false);
            _uiThread = new Thread(delegate ()
                {
                    _syncContext = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
                    SynchronizationContext.SetSynchronizationContext(_syncContext);
                    startEvent.Set();
                    Dispatcher.Run();
                });

            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.Name = @"Melvimex UI";
            _uiThread.Start();

            startEvent.WaitOne();
            MelvimexCore.Get<ILogger>().LogMessage($@"UI thread started with id {_uiThread.ManagedThreadId}", Common.Types.ELogLevel.Info);
        }

        /// <summary>
        /// The flags are thread-local, so only the calling thread runs work inline, and only until
        /// the returned object is disposed. runBeforeShow is invoked before every inline run on
        /// that thread.
        /// </summary>
        public IDisposable RunOnThisThread(Action runBeforeShow)
        {
            _runOnThisThread.Value = true;
            _runBeforeShow.Value = runBeforeShow;
            return new DisposableAction<bool>(true, delegate
            {
                _runOnThisThread.Value = false;
                _runBeforeShow.Value = null;
            });
        }

        /// <summary>
        /// On the UI thread this returns a zero handle. Elsewhere the plugin caller picks the
        /// window and is told whether the caller is inside OnNativeUIThread or has a
        /// synchronization context. Any failure is logged and also yields the zero handle.
        /// </summary>
        protected IWin32Window GetParent()
        {
            try
            {
                if (!IsUIThread())
                {
                    var pluginCaller = MelvimexCore.Get<IPluginCaller>();
                    return pluginCaller.GetCurrentWindow(_runOnNativeContext.Value || HasSyncContext());
                }

                return new WindowHandle { Handle = (IntPtr)0 };
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
                return new WindowHandle { Handle = (IntPtr)0 };
            }
        }

        protected bool IsNativePossible()
        {
            var syncContext = SynchronizationContext.Current;
            return syncContext is PumpingSynchronizationContext;
        }

        protected bool IsUIThread()
        {
            // Requires Initialize to have run, since _uiThread is read without a null check.
            return Thread.CurrentThread.ManagedThreadId == _uiThread.ManagedThreadId;
        }

        /// <summary>
        /// Saves and restores the thread-local flag, so nested calls leave the outer value intact.
        /// The generic overload below does not set the flag.
        /// </summary>
        protected void OnNativeUIThread(Action work)
        {
            var stateOnNativeContext = _runOnNativeContext.Value;
            try
            {
                _runOnNativeContext.Value = true;
                PumpingSynchronizationContext.RunOnOldSynchronizationContext(work);
            }
            finally
            {
                _runOnNativeContext.Value = stateOnNativeContext;
            }
        }

        protected TResult OnNativeUIThread<TResult>(Func<TResult> work)
        {
            return PumpingSynchronizationContext.RunOnOldSynchronizationContext(work);
        }

        /// <summary>
        /// WrapWork logs and swallows failures inside the work, so these overloads never throw from
        /// it, and the generic one returns default on failure. Work goes to the native context when
        /// a PumpingSynchronizationContext is current, otherwise to the Melvimex UI thread.
        /// </summary>
        [Obsolete("Use IApplicationHost.Run<TService>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. This uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        protected void OnUIThread(Action work)
        {
            if (IsNativePossible())
            {
                OnNativeUIThread(WrapWork(work));
                return;
            }

            OnMelvimexUIThread(WrapWork(work));
        }

        [Obsolete("Use IApplicationHost.Run<TService, TResponse>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. This uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        protected TResult OnUIThread<TResult>(Func<TResult> work)
        {
            return IsNativePossible()
                ? OnNativeUIThread(WrapWork(work))
                : OnMelvimexUIThread(WrapWork(work));
        }

        protected void OnMelvimexUIThread(Action work, bool forceUi = false)
        {
            if (!CanSend())
                return;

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

        /// <summary>
        /// Returns default when Initialize has not run or when the work threw; in the second case
        /// the rethrown error is logged here and ReturnValue was never set.
        /// </summary>
        protected TResult OnMelvimexUIThread<TResult>(Func<TResult> work, bool forceUi = false)
        {
            if (!CanSend())
                return default;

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
            return data.ReturnValue;
        }

        /// <summary>
        /// Carries one unit of work between threads. When both delegates are set, action wins and
        /// function is ignored.
        /// </summary>
        private class StateObject<T> : IStateObject
        {
            public Action action { get; set; }

            public Exception Error { get; set; }

            public Func<T> function { get; set; }

            public bool IsFinished
            {
                get { return _isFinished; }
                set { _isFinished = value; }
            }

            public T ReturnValue { get; set; }

            public ManualResetEvent WaitEvent { get; set; }

            public void DoWork()
            {
                try
                {
                    if (action != null)
                    {
                        action();
                    }
                    else if (function != null)
                    {
                        ReturnValue = function();
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }

            /// <summary>
            /// Volatile because the UI thread sets it while the waiting thread polls it in
            /// WaitForState.
            /// </summary>
            private volatile bool _isFinished = false;
        }

        private interface IStateObject
        {
            Exception Error { get; set; }

            bool IsFinished { get; set; }

            ManualResetEvent WaitEvent { get; set; }

            void DoWork();
        }

        protected class WindowHandle : IWin32Window
        {
            public nint Handle { get; set; }
        }

        /// <summary>
        /// Posted work no longer waits on this event; each posted item carries its own event.
        /// </summary>
        private readonly ManualResetEvent _isSomethingFinished = new (false);
        private readonly ThreadLocal<Action> _runBeforeShow = new (() => null);
        private readonly ThreadLocal<bool> _runOnNativeContext  = new (() => false);

        public MelvimexUIControllerBase()
        {
        }

        private readonly ThreadLocal<bool> _runOnThisThread = new (() => false);

        private SynchronizationContext _syncContext;

        private Thread _uiThread;
        /// <summary>
        /// Sets IsFinished before signalling, so a waiter that wakes on the event already sees the
        /// item as done.
        /// </summary>
        private static void DoSendPostWork(object state)
        {
            if (state is IStateObject data)
            {
                data.DoWork();
                data.IsFinished = true;
                data.WaitEvent?.Set();
            }
        }

        /// <summary>
        /// Any non-null context counts, except a PumpingSynchronizationContext, which counts only
        /// when it wraps an Old context.
        /// </summary>
        private static bool HasSyncContext()
        {
            if (SynchronizationContext.Current == null)
            {
                return false;
            }

            if (SynchronizationContext.Current is PumpingSynchronizationContext)
            {
                var context = SynchronizationContext.Current as PumpingSynchronizationContext;
                return context.Old != null;
            }

            return true;
        }

        private bool CanRunOnCurrentThread()
        {
            return IsUIThread() || _runOnThisThread.Value || HasSyncContext();
        }

        private bool CanSend()
        {
            return _syncContext != null;
        }

        /// <summary>
        /// With forceUi false, a caller that has its own synchronization context runs the work on
        /// its own thread, not on the Melvimex UI thread. Posting creates a fresh event per item
        /// and blocks until the UI thread has finished the item. In both paths a captured error is
        /// rethrown afterwards.
        /// </summary>
        private void SendTheWork(IStateObject data, bool forceUi = false)
        {
            if (!CanSend())
                return;

            if (CanRunOnCurrentThread() && !forceUi)
            {
                _runBeforeShow.Value?.Invoke();
                DoSendPostWork(data);
            }
            else
            {
                data.WaitEvent = new ManualResetEvent(false);
                _syncContext.Post(DoSendPostWork, data);
                WaitForState(data);
            }

            if (data.Error != null)
            {
                throw data.Error;
            }
        }

        /// <summary>
        /// Each posted item carries its own event, so one waiter's reset cannot hide another
        /// item's wake-up. Sleep(1) keeps the loop from spinning hot if the event is set early.
        /// </summary>
        private void WaitForState(IStateObject data)
        {
            while (!data.IsFinished)
            {
                data.WaitEvent.WaitOne();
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

        /// <summary>
        /// Logs and swallows exceptions, so they never reach SendTheWork's rethrow.
        /// </summary>
        private Action WrapWork(Action work)
        {
            return delegate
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
        }

        /// <summary>
        /// On failure the caller receives default, for example null for a reference type or 0 for
        /// an int.
        /// </summary>
        private Func<T> WrapWork<T>(Func<T> work)
        {
            return delegate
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
        }
    }
}
