namespace Melvimex.Extensions.Analytics
{
    /// <summary>
    /// Sends analytics events: the event data with its schema URI, the contexts held by contextData
    /// and the account the event belongs to.
    /// </summary>
    public interface IAnalyticsLogger
    {
        void LogAnalyticsEvent(object preEventData, string schema, object contextData, string accountId);

        /// <summary>
        /// Same as LogAnalyticsEvent, on a background task.
        /// </summary>
        void LogAnalyticsEventInQueue(object preEventData, string schema, object contextData, string accountId);
    }
}
