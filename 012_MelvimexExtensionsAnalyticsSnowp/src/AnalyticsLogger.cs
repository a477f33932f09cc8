/*
 * Sends self-describing analytics events through an ITracker, which it configures from
 * SystemConfiguration when constructed and flushes, stops and clears when disposed. Each event
 * carries caller data, a schema, a context object and a user id. ContextCreator turns the context
 * object into a context list. The event is tracked on the calling thread or on a thread-pool task.
 * Events are dropped when the tracker reports it has not started, when analytics logging is
 * disabled, or when the event data is null.
 */
using System;
using System.Globalization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Snowplow.Tracker;
using Snowplow.Tracker.Models.Events;

namespace Melvimex.Extensions.Analytics.Snowplow
{
    internal class AnalyticsLogger : IAnalyticsLogger, IDisposable
    {
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly ITracker _tracker;
        private readonly ContextCreator _contextCreator;
        private readonly ILogger _logger;
        private readonly IPathProvider _pathProvider;
        private bool? _isAnalyticsLoggingEnabled;

        public AnalyticsLogger(IOptionsMonitor<SystemConfiguration> systemConfiguration, ContextCreator contextCreator, ITracker tracker, ILogger<IAnalyticsLogger> logger, IPathProvider pathProvider)
        {
            _systemConfiguration = systemConfiguration;
            _contextCreator = contextCreator;
            _tracker = tracker;
            _logger = logger;
            _pathProvider = pathProvider;

            // Setup runs only when an API URL is configured, but stored records are cleared in
            // either case; any exception is logged instead of thrown, so a tracker failure does
            // not stop construction.
            try
            {
                if (_systemConfiguration.CurrentValue.MelvimexAnalyticsApiUrl != null)
                {
                    _tracker.SetupLogger(_systemConfiguration.CurrentValue.MelvimexAnalyticsApiUrl,
                        CultureInfo.InstalledUICulture.TwoLetterISOLanguageName,
                        _systemConfiguration.CurrentValue.MelvimexAnalyticsPort,
                        _systemConfiguration.CurrentValue.IsHttpsAnalytics,
                        _systemConfiguration.CurrentValue.Base64EncodeAnalyticsLogging,
                        _systemConfiguration.CurrentValue.MelvimexUserAgent,
                        _pathProvider.SnowPlowClientSessionPath);
                }

                _tracker.ClearStorage();
            }
            catch (Exception e)
            {
                _logger.LogError(e, null);
            }
        }

        public void LogAnalyticsEvent(object preEventData, string schema, object contextData, string userId)
        {
            if (_tracker?.Started == false)
            {
                return;
            }
            TrackEvent(preEventData, schema, contextData, userId);
        }

        public void LogAnalyticsEventInQueue(object preEventData, string schema, object contextData, string userId)
        {
            if (_tracker?.Started == false)
            {
                return;
            }
            // Fire-and-forget: the caller returns at once and never sees an exception raised
            // inside TrackEvent.
            System.Threading.Tasks.Task.Run(() => TrackEvent(preEventData, schema, contextData, userId));
        }

        public void Dispose()
        {
            StopLogger();
        }

        /// <summary>
        /// Pending events are flushed before the tracker stops, and any records left in storage are
        /// deleted afterwards.
        /// </summary>
        private void StopLogger()
        {
            _tracker.Flush();
            _tracker.Stop();
            _tracker.ClearStorage();
        }

        /// <summary>
        /// The first call reads EnableAnalyticsLogging and caches it in _isAnalyticsLoggingEnabled,
        /// so later changes to the monitored configuration are not picked up; a missing options
        /// monitor is cached as disabled.
        /// </summary>
        private bool AnalyticsLoggingIsEnabled()
        {
            if (_isAnalyticsLoggingEnabled.HasValue)
            {
                return _isAnalyticsLoggingEnabled.Value;
            }

            if (_systemConfiguration == null)
            {
                _isAnalyticsLoggingEnabled = false;
                return _isAnalyticsLoggingEnabled.Value;
            }

            _isAnalyticsLoggingEnabled = _systemConfiguration.CurrentValue.EnableAnalyticsLogging;
            return _isAnalyticsLoggingEnabled.Value;
        }

        private void TrackEvent(object preEventData, string schema, object contextData, string userId)
        {
            if (!AnalyticsLoggingIsEnabled() || preEventData == null)
            {
                return;
            }

            // The user id is set on the tracker rather than carried by the event, so it has to be
            // set before Track is called.
            _tracker.SetUserId(userId);

            var newEvent = new SelfDescribing()
                .SetEventData(new global::Snowplow.Tracker.Models.SelfDescribingJson(schema, preEventData))
                .SetCustomContext(_contextCreator.GetIContext(contextData))
                .Build();
            _tracker.Track(newEvent);
        }
    }
}
