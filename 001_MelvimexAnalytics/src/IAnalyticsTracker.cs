/*
 * In AnalyticsTracker, SetupTracker starts the shared tracker, TrackAnalyticsEvent sends only once
 * started and enabled, and StopTracker flushes, stops and clears stored events.
 */
using System.Collections.Generic;
using Snowplow.Tracker.Models.Contexts;

namespace Melvimex.Analytics;

public interface IAnalyticsTracker
{
    bool AnalyticsTrackingEnabled { get; set; }

    void SetupTracker(string apiUrl, string language, int port, bool isHttps, bool encodeBase64, string userAgent, string clientSessionLocation, string trackerNameSpace);

    /// <param name="preEventData">Object that will be converted to Json data</param>
    void TrackAnalyticsEvent(object? preEventData, string? schema, List<IContext> contextData);

    void StopTracker();
}
