/*
 * OpenTelemetry exporter that keeps only the latest snapshot for each meter-qualified metric and
 * renders those snapshots as readable text or as nested dictionaries. Export rebuilds a metric's
 * snapshot from its points: long sums and long gauges become counts keyed by event name, and
 * histograms become count, sum, mean, min, P95 and max. All other metric types produce snapshots
 * with no data. One lock guards the stored snapshots, so exports and reads coming from different
 * threads do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OpenTelemetry;
using OpenTelemetry.Metrics;

namespace Melvimex.Core.Metrics;

/// <summary>
///     Exports OpenTelemetry metrics to a formatted string for easy logging.
/// </summary>
public class StringMetricsExporter : BaseExporter<OpenTelemetry.Metrics.Metric>
{
    /// <summary>
    /// Guards _latestMetrics. Every public method holds it for as long as it touches the
    /// dictionary.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    ///     Stores the latest snapshot of each metric.
    /// </summary>
    private readonly Dictionary<string, MetricSnapshot> _latestMetrics = new();

    /// <summary>
    ///     Gets a formatted string representation of the latest metric values.
    /// </summary>
    public string GetFormattedMetrics()
    {
        lock (_lock)
        {
            // An empty store, before the first export or after Clear, yields a fixed message
            // instead of an empty string.
            if (_latestMetrics.Count == 0)
            {
                return "No metrics available yet.";
            }

            var sb = new StringBuilder();

            // Sorting by the meter-qualified key keeps the output order the same between calls,
            // whatever order the metrics were inserted in.
            foreach (var metric in _latestMetrics.OrderBy(m => m.Key))
            {
                var data = metric.Value;

                // Metric header
                sb.AppendLine($"Metric: {data.Name}");

                if (!string.IsNullOrEmpty(data.Description))
                {
                    sb.AppendLine($"  Description: {data.Description}");
                }

                if (!string.IsNullOrEmpty(data.Unit))
                {
                    sb.AppendLine($"  Unit: {data.Unit}");
                }

                // Timestamp
                sb.AppendLine($"  Last Updated: {data.Timestamp:yyyy-MM-dd HH:mm:ss} UTC");
                sb.AppendLine();

                // Event counts (if this is an event counter)
                if (data.EventCounts.Any())
                {
                    sb.AppendLine("  Event Counts:");
                    // Largest counts come first.
                    foreach (var eventCount in data.EventCounts.OrderByDescending(e => e.Value))
                    {
                        sb.AppendLine($"    {eventCount.Key}: {eventCount.Value}");
                    }

                    sb.AppendLine();
                }

                // Histogram data (if this is a duration metric)
                if (data.EventHistograms.Any())
                {
                    sb.AppendLine("  Event Durations:");
                    // Slowest mean comes first. Every value is printed with an "ms" suffix,
                    // whatever Unit the metric declares.
                    foreach (var hist in data.EventHistograms.OrderByDescending(e => e.Value.Mean))
                    {
                        var eventName = hist.Key;
                        var stats = hist.Value;
                        sb.AppendLine($"    {eventName}:");
                        sb.AppendLine($"      Count: {stats.Count}");
                        sb.AppendLine($"      Mean: {stats.Mean:F2} ms");
                        sb.AppendLine($"      P95: {stats.P95:F2} ms");
                        sb.AppendLine($"      Max: {stats.Max:F2} ms");
                    }

                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }

    /// <summary>
    ///     Takes the latest values of each exported metric: sums per event as counts, histograms
    ///     per event as count, sum, mean, min, P95 and max. Each point is named after its tags.
    /// </summary>
    public override ExportResult Export(in Batch<OpenTelemetry.Metrics.Metric> batch)
    {
        lock (_lock)
        {
            // A metric in this batch replaces its whole previous snapshot, so an event missing
            // from its latest points also disappears from the output. Metrics absent from the
            // batch keep their older snapshot.
            foreach (var metric in batch)
            {
                var snapshot = new MetricSnapshot
                {
                    Name = metric.Name,
                    Description = metric.Description,
                    Unit = metric.Unit,
                    MeterName = metric.MeterName,
                    Timestamp = DateTimeOffset.UtcNow
                };

                // ref readonly iterates the MetricPoint structs without copying each one.
                foreach (ref readonly var point in metric.GetMetricPoints())
                {
                    var eventName = GetEventName(point);

                    // Long sums, non-monotonic long sums and long gauges all fill EventCounts.
                    // Double-valued sums and gauges match no case and add nothing.
                    switch (metric.MetricType)
                    {
                        case MetricType.LongSum:
                        case MetricType.LongSumNonMonotonic:
                        case MetricType.LongGauge:
                            // Gauges report their last recorded value, and sums report their
                            // summed total.
                            snapshot.EventCounts[eventName] = metric.MetricType == MetricType.LongGauge ? point.GetGaugeLastValueLong() : point.GetSumLong();
                            break;
                        case MetricType.Histogram:
                            snapshot.EventHistograms[eventName] = GetHistogramData(point);
                            break;
                    }
                }

                // The key joins meter name and metric name, so same-named metrics from different
                // meters do not overwrite each other.
                _latestMetrics[$"{metric.MeterName}.{metric.Name}"] = snapshot;
            }
        }

        return ExportResult.Success;
    }

    /// <summary>
    /// A point with one tag is named by that tag's value alone, so {event=open} gives "open". With
    /// several tags, each becomes key=value and they are joined with ", ", as in "event=open,
    /// result=ok". With no tags the name is "total". Points whose names come out the same overwrite
    /// each other in the snapshot.
    /// </summary>
    private static string GetEventName(in MetricPoint point)
    {
        var tags = new List<string>();
        foreach (var tag in point.Tags)
        {
            tags.Add(tags.Count == 0 && point.Tags.Count == 1 ? $"{tag.Value}" : $"{tag.Key}={tag.Value}");
        }

        return tags.Count == 0 ? "total" : string.Join(", ", tags);
    }

    private static HistogramData GetHistogramData(in MetricPoint point)
    {
        var data = new HistogramData
        {
            Count = point.GetHistogramCount(),
            Sum = point.GetHistogramSum()
        };
        // A point with no recordings would divide by zero, so its Mean stays 0.
        data.Mean = data.Count == 0 ? 0 : data.Sum / data.Count;

        // When min and max were not recorded for the histogram, Min and Max stay 0.
        if (point.TryGetHistogramMinMaxValues(out var min, out var max))
        {
            data.Min = min;
            data.Max = max;
        }

        // P95 is the upper bound of the bucket holding the 95th percentile, never above the maximum.
        var rank = data.Count * 0.95;
        long seen = 0;
        // Fallback used when no bucket reaches the rank, as with a zero-count point, whose P95
        // then equals Max.
        data.P95 = data.Max;
        foreach (var bucket in point.GetHistogramBuckets())
        {
            seen += bucket.BucketCount;
            // Example: a count of 20 gives rank 19. With buckets bounded at 10, 50 and +infinity
            // holding 15, 4 and 1, the running total reaches 19 at the 50 bucket, so P95 is
            // min(50, Max). The seen > 0 test stops an empty leading bucket from matching a rank
            // of 0.
            if (seen >= rank && seen > 0)
            {
                // The last bucket's bound is +infinity, so Max stands in for it.
                data.P95 = double.IsPositiveInfinity(bucket.ExplicitBound) ? data.Max : Math.Min(bucket.ExplicitBound, data.Max);
                break;
            }
        }

        return data;
    }

    /// <summary>
    ///     Gets metrics as a dictionary for programmatic access.
    /// </summary>
    public Dictionary<string, object> GetMetricsAsDictionary()
    {
        lock (_lock)
        {
            // Keys match the stored meter-qualified keys. Description, unit, histogram sum and
            // histogram min are left out.
            var result = new Dictionary<string, object>();

            foreach (var metric in _latestMetrics)
            {
                var data = metric.Value;
                var metricDict = new Dictionary<string, object>
                {
                    ["name"] = data.Name,
                    ["timestamp"] = data.Timestamp
                };

                if (data.EventCounts.Any())
                {
                    // The counts are copied, so callers cannot alter the stored snapshot through
                    // the returned dictionary.
                    metricDict["counts"] = new Dictionary<string, long>(data.EventCounts);
                }

                if (data.EventHistograms.Any())
                {
                    var histograms = new Dictionary<string, Dictionary<string, object>>();
                    foreach (var eventHist in data.EventHistograms)
                    {
                        histograms[eventHist.Key] = new Dictionary<string, object>
                        {
                            ["count"] = eventHist.Value.Count,
                            ["mean"] = eventHist.Value.Mean,
                            ["p95"] = eventHist.Value.P95,
                            ["max"] = eventHist.Value.Max
                        };
                    }

                    metricDict["histograms"] = histograms;
                }

                result[metric.Key] = metricDict;
            }

            return result;
        }
    }

    /// <summary>
    ///     Clears all stored metrics.
    /// </summary>
    public void Clear()
    {
        lock (_lock)
        {
            // Until the next export, GetFormattedMetrics returns its "no metrics" message and
            // GetMetricsAsDictionary returns an empty dictionary.
            _latestMetrics.Clear();
        }
    }

    /// <summary>
    ///     Snapshot of a metric's current state.
    /// </summary>
    private class MetricSnapshot
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string MeterName { get; set; }
        /// <summary>
        /// Set to the export time in UTC, not to the point's own time window.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        ///     Event counts for counters (e.g., how many times each event occurred)
        /// </summary>
        public Dictionary<string, long> EventCounts { get; } = new();

        /// <summary>
        ///     Histogram data for duration metrics (e.g., how long each event takes)
        /// </summary>
        public Dictionary<string, HistogramData> EventHistograms { get; } = new();
    }

    /// <summary>
    ///     Statistical data from a histogram.
    /// </summary>
    private class HistogramData
    {
        public long Count { get; set; }
        public double Sum { get; set; }
        public double Mean { get; set; }
        public double Min { get; set; }
        public double P95 { get; set; }
        public double Max { get; set; }
    }
}
