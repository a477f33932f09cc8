/*
 * Counts Outlook events and records handler durations in milliseconds through its own
 * System.Diagnostics.Metrics meter, with flushing and disposal going to the injected OpenTelemetry
 * MeterProvider. Callers either call RecordEvent and RecordEventDuration directly, or wrap a
 * handler in MeasureEvent, whose returned stopwatch counts the event at once and records the
 * elapsed time when disposed. Each measurement is tagged with an EventName attribute. An instance
 * built disabled records and flushes nothing. Dispose releases both the meter and the provider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using OpenTelemetry.Metrics;
using Melvimex.Core.Metrics;
using Melvimex.OfficePlugin.Metrics;

namespace Melvimex.OfficePlugin.Addin
{
    public class OutlookEventMetrics : IOutlookEventMetrics
    {
        private readonly MeterProvider _meterProvider;
        private readonly Meter _eventMeter;
        private readonly Counter<int> _eventCounter;
        private readonly Histogram<double> _eventDurationHistogram;
        /// <summary>
        /// Fixed at construction; when false, recording, timing and flushing all return early.
        /// </summary>
        private readonly bool _isEnabled;
        /// <summary>
        /// Set by Dispose so that a second Dispose does nothing and ForceFlush no longer calls the
        /// provider.
        /// </summary>
        private bool _disposed;

        public const string MeterName = "Melvimex.OfficePlugin.Addin.Events";
        public const string MeterVersion = "1.0.0";

        public OutlookEventMetrics(MeterProvider meterProvider, StringMetricsExporter stringExporter, bool isEnabled)
        {
            _meterProvider = meterProvider ?? throw new ArgumentNullException(nameof(meterProvider));
            _isEnabled = isEnabled;
            // The meter is created and owned here, and both instruments below belong to it.
            _eventMeter = new Meter(MeterName, MeterVersion);
            _eventCounter = _eventMeter.CreateCounter<int>(
                "OutlookEventsHandled",
                null,
                "Number of Outlook events handled");
            _eventDurationHistogram = _eventMeter.CreateHistogram<double>(
                "OutlookEventDurationMilliseconds",
                "ms",
                "Duration of Outlook event handlers in milliseconds");
        }

        public void RecordEvent(string eventName)
        {
            if (!_isEnabled)
            {
                return;
            }

            // The empty-name check comes after the enabled check, so a disabled instance accepts
            // any name, including null or empty.
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentNullException(nameof(eventName));
            }

            _eventCounter.Add(1, new KeyValuePair<string, object>("EventName", eventName));
        }

        public void RecordEventDuration(string eventName, double durationMilliseconds)
        {
            if (!_isEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentNullException(nameof(eventName));
            }

            _eventDurationHistogram.Record(durationMilliseconds, new KeyValuePair<string, object>("EventName", eventName));
        }

        /// <summary>
        /// The stopwatch counts the event immediately and records the duration only on Dispose, so
        /// it belongs in a using block around the handler; a null name throws here even when
        /// metrics are disabled.
        /// </summary>
        public IDisposable MeasureEvent(string eventName)
        {
            return new EventStopwatch(this, eventName, _isEnabled);
        }

        /// <summary>
        /// Forces all pending metrics to be exported.
        /// </summary>
        public void ForceFlush()
        {
            if (!_isEnabled || _disposed)
            {
                return;
            }

            _meterProvider?.ForceFlush();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The provider passed to the constructor is disposed as well, so this instance owns
            // it.
            _eventMeter?.Dispose();
            _meterProvider?.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// Returned boxed as IDisposable; because the timer starts in the constructor, the recorded
        /// time spans from the MeasureEvent call to Dispose.
        /// </summary>
        private readonly struct EventStopwatch : IDisposable
        {
            private readonly OutlookEventMetrics _metrics;
            private readonly string _eventName;
            private readonly Stopwatch _stopwatch;
            private readonly bool _isEnabled;

            internal EventStopwatch(OutlookEventMetrics metrics, string eventName, bool isEnabled)
            {
                _metrics = metrics ?? throw new ArgumentNullException(nameof(metrics));
                _eventName = eventName ?? throw new ArgumentNullException(nameof(eventName));
                _isEnabled = isEnabled;
                // When disabled, no stopwatch starts and no count is recorded, and Dispose sees
                // the null stopwatch and returns.
                _stopwatch = isEnabled ? Stopwatch.StartNew() : null;

                if (isEnabled)
                {
                    _metrics.RecordEvent(_eventName);
                }
            }

            public void Dispose()
            {
                if (!_isEnabled || _stopwatch == null)
                {
                    return;
                }

                _stopwatch.Stop();
                // A handler that runs 12.5 ms records 12.5 in the histogram under its event name.
                _metrics.RecordEventDuration(_eventName, _stopwatch.Elapsed.TotalMilliseconds);
            }
        }
    }
}
