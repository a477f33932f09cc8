namespace Melvimex.Common.Throttler
{
    #region References
    using Contracts;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;

    using Melvimex.Common.Interfaces;
    using Melvimex.Common.Model;
    using Melvimex.Common.Time;
    using Melvimex.Common.Types;
    #endregion

    /// <summary>
    /// Helper that can be used to throttle event suscribers for a single event.
    /// Once the event is fired, this host waits for <see cref="_throttleTimeout"/> and then fires only the last received event.
    /// </summary>
    public class EventThrottler<T> : IEventThrottler<T> where T : EventArgs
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
        private EventClaim<T> _eventClaim;

        /// <summary>
        /// Creates a new event host
        /// </summary>
        /// <param name="throttleTimeout">timeout in ms</param>
        public EventThrottler(int throttleTimeout = DefaultThrottleTimeout)
        {
            // The timeout is in ms and becomes the one-shot due time of each timer.
            _throttleTimeout = throttleTimeout;
        }

        /// <summary>
        /// Once called, it will stop any planned ongoing operations and ensure that the last-called function gets executed
        /// exactly once.
        /// </summary>
        /// <param name="eventHandler">event handler to invoke</param>
        /// <param name="sender">invoker</param>
        /// <param name="eventArgs">event arguments</param>
        public void Invoke(EventHandler<T> eventHandler, object sender, T eventArgs)
        {
            // Cancelling the pending timer means earlier calls inside the window are dropped.
            _timer?.Dispose();

            // Only the handler, sender and arguments of the most recent call are kept.
            _eventClaim = new EventClaim<T>(eventHandler, sender, eventArgs);
            _timer = new SynchronizedTimer((_) =>
            {
                // The one-shot timer is cleared before the handler runs, so a handler that calls
                // Invoke again schedules a new run.
                _timer?.Dispose();
                _timer = null;
                try
                {
                    // A null handler simply results in nothing being raised.
                    _eventClaim.EventHandler?.Invoke(_eventClaim.Sender, _eventClaim.EventArgs);
                }
                catch (Exception ex)
                {
                    // Exceptions from the handler are logged here and do not pass on to
                    // SynchronizedTimer.Callback.
                    MelvimexCore.Get<Interfaces.ILogger>()?.LogException(ex);
                }
            }, _throttleTimeout, -1);
        }

        /// <summary>
        /// The finalizer stops a pending timer if the throttler is collected before the timer
        /// fires.
        /// </summary>
        ~EventThrottler() => _timer?.Dispose();
    }
}
