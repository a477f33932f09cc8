namespace Melvimex.OfficePlugin.Metrics
{
    using System;

    /// <summary>
    /// Timing for mail client events, measured through a disposable scope.
    /// </summary>
    public interface IOutlookEventMetrics
    {
        /// <summary>
        /// Measure the time of an event.
        /// </summary>
        /// <param name="eventName">The name of the Outlook event.</param>
        /// <returns>The disposable object.</returns>
        IDisposable MeasureEvent(string eventName);

        /// <summary>
        /// Pushes pending measurements out at once, without waiting for the usual flush.
        /// </summary>
        void ForceFlush();
    }
}
