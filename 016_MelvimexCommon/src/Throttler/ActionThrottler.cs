namespace Melvimex.Common.Throttler
{
    #region References
    using Contracts;
    using System;

    using Melvimex.Common.Interfaces;
    using Melvimex.Common.Time;
    using Melvimex.Common.Types;

    #endregion


    /// <summary>
    /// A simple action host that executes a plain function without a parameter aftter some time has passed.
    /// </summary>
    public class ActionThrottler : IActionThrottler
    {
        /// <summary>
        /// Default throttle timeout in ms
        /// </summary>
        private const int DefaultThrottleTimeout = 10;

        /// <summary>
        /// How long we wait before we throttle the event
        /// </summary>
        private readonly int _throttleTimeout;

        /// <summary>
        /// Synchronized time
        /// </summary>
        private SynchronizedTimer _timer;

        /// <summary>
        /// Cached event arguments
        /// </summary>
        private Action _action;
        private readonly ILogger _logger;

        /// <summary>
        /// Creates a new event host
        /// </summary>
        /// <param name="throttleTimeout">timeout in ms</param>
        public ActionThrottler(ILogger logger, int throttleTimeout = DefaultThrottleTimeout)
        {
            // The logger is not null-checked, yet failures in the action are reported through it.
            _logger = logger;
            _throttleTimeout = throttleTimeout;
        }

        /// <summary>
        /// Once called, it will stop any planned ongoing operations and ensure that the last-called function gets executed
        /// exactly once.
        /// </summary>
        /// <param name="action"></param>
        public void Invoke(Action action)
        {
            // Disposing the pending timer restarts the delay on every call. With 10 ms and calls
            // at 0, 5 and 12 ms, only the third action runs, at about 22 ms.
            _timer?.Dispose();

            // The callback reads this field when it fires, so it always runs the latest action.
            _action = action;
            _timer = new SynchronizedTimer((_) =>
            {
                // The timer disposes itself and clears the field, so the next Invoke starts clean.
                _timer?.Dispose();
                _timer = null;
                try
                {
                    // A null action raises an exception here, which is logged like any other.
                    _action.Invoke();
                }
                catch (Exception ex)
                {
                    // Every exception is caught so nothing escapes into the timer callback.
                    _logger.LogException(ex);
                }
            }, _throttleTimeout, -1);
        }
    }
}
