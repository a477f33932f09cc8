namespace Melvimex.Common.Time
{
    #region References
    using System;
    using System.ComponentModel;
    using System.Threading;
    #endregion

    /// <summary>
    /// Timer helper that executes callbacks on UI thread, useful when dealing with UI threads that cannot be
    /// </summary>
    public class SynchronizedTimer : IDisposable
    {
        /// <summary>
        /// Managed timer
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Stored callback that is invoked aftre marshalling.
        /// </summary>
        private readonly TimerCallback _callback;

        /// <summary>
        /// Current context (assuming UI thread)
        /// </summary>
        private readonly SynchronizationContext _context;

        private readonly Interfaces.ILogger _logger;

        /// <summary>
        /// Creates a new timer instance that is automatically bound to the current thread's
        /// synchronization context !(assuming you're on an UI thread)
        /// </summary>
        /// <param name="callback">function pointer that's invoked</param>
        /// <param name="dueTime">how much time to wait before we actually start executing</param>
        /// <param name="period">how often to execute</param>
        /// <exception cref="ArgumentNullException">callback or context is null</exception>
        public SynchronizedTimer(TimerCallback callback, long dueTime, long period)
        {
            // Always ensure we have a synchronization context.
            if (SynchronizationContext.Current == null && !Thread.CurrentThread.IsThreadPoolThread && !Thread.CurrentThread.IsBackground)
            {
                // With no context present, a Windows Forms context is installed on the
                // constructing thread. Callbacks then need that thread to pump messages.
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            }
            // The context is captured once, so callbacks go to the thread that created the timer.
            // Background threads have no message loop, so there callbacks run on the pool thread.
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            _callback = callback;
            _logger = MelvimexCore.Get<Interfaces.ILogger>();
            // System.Threading.Timer ticks on a thread-pool thread. Times are in ms, and a period
            // of -1 makes it fire only once.
            _timer = new Timer(Callback, null, dueTime, period);
        }

        /// <summary>
        /// Internal callback which makes sure we execute the actual callback on the synchronization context
        /// </summary>
        /// <param name="state">Timer state</param>
        private void Callback(object state)
        {
            try
            {
                // Send blocks the pool thread until the callback has finished on the context
                // thread.
                _context.Send(s => _callback(s), state);
            }
            catch (NullReferenceException ex)
            {
                _logger.LogError("SynchronizedTimer callback failed due to a null reference exception. This might happen if the synchronization context is not set properly.", ex);
            }
            catch (InvalidAsynchronousStateException ex)
            {
                // This is raised when the context thread has gone away before the call could be
                // delivered.
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Cleans up resources
        /// </summary>
        public void Dispose()
        {
            // A tick that is already inside Send can still complete after Dispose.
            _timer?.Dispose();
        }
    }
}
