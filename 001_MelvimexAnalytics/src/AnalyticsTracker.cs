using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Snowplow.Tracker;
using Snowplow.Tracker.Emitters;
using Snowplow.Tracker.Endpoints;
using Snowplow.Tracker.Logging;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Adapters;
using Snowplow.Tracker.Models.Contexts;
using Snowplow.Tracker.Models.Events;
using Snowplow.Tracker.Queues;
using Snowplow.Tracker.Storage;
using HttpMethod = Snowplow.Tracker.Endpoints.HttpMethod;

namespace Melvimex.Analytics;

/// <summary>
/// Wraps the shared Snowplow Tracker.Instance, so only one configured tracker exists per process.
/// </summary>
public class AnalyticsTracker : IAnalyticsTracker
{
    private readonly string _appId;
    private readonly IHttpClientProvider? _httpClientProvider;
    private readonly ILogger _logger;
    private readonly LiteDBStorage _storage;

    public bool AnalyticsTrackingEnabled { get; set; } = true;

    /// <summary>
    /// Queued events persist in the LiteDB file at dbLocation. When no logger is given, log output
    /// is discarded.
    /// </summary>
    public AnalyticsTracker(string dbLocation, string appId, ILogger? logger = null, IHttpClientProvider? httpClientProvider = null)
    {
        _storage = new LiteDBStorage(dbLocation);
        _appId = appId;
        _logger = logger ?? new DebugLogger();
        _httpClientProvider = httpClientProvider;
    }

    /// <summary>
    /// Sets up the Snowplow tracker with specified configurations.
    /// </summary>
    /// <param name="apiUrl">The URL of the Snowplow collector</param>
    /// <param name="language">Language setting for the tracking subject</param>
    /// <param name="port">Port for the Snowplow collector</param>
    /// <param name="isHttps">Flag to determine if HTTPS is used</param>
    /// <param name="encodeBase64">Flag to decide if payload should be base64 encoded</param>
    /// <param name="userAgent">User agent string of the application</param>
    /// <param name="clientSessionLocation">Location of the session storage for the client</param>
    /// <param name="trackerNameSpace">Namespace for the tracker instance</param>
    public void SetupTracker(string apiUrl, string language, int port, bool isHttps, bool encodeBase64, string userAgent, string clientSessionLocation, string trackerNameSpace)
    {
        // Check if the tracker instance exists and is not started
        if (Tracker.Instance != null && !Tracker.Instance.Started)
        {
            // Configure HTTP protocol based on the isHttps flag
            var httpProtocol = isHttps ? HttpProtocol.HTTPS : HttpProtocol.HTTP;

            // Configure the Snowplow HTTP collector endpoint
            var snowplowHttpCollectorEndpoint = new SnowplowHttpCollectorEndpoint(apiUrl, httpProtocol, port, HttpMethod.POST, _httpClientProvider == null ? null : HttpPost, null, 40000, 40000, _logger);

            // Setup persistent queue for event data
            var queue = new PersistentBlockingQueue(_storage, new PayloadToJsonString());

            // Async emitter setup using the endpoint and queue with specified batch sizes
            var emitter = new AsyncEmitter(snowplowHttpCollectorEndpoint, queue, 100, 300, null, null, _logger);

            // Define tracking subject with platform settings
            var subject = new Subject().SetPlatform(Platform.Pc).SetLang(language).SetUseragent(userAgent);

            // Configure client session capturing details such as session tracking
            var clientSession = new ClientSession(clientSessionLocation, 600, 300, 15, null);

            // Start the tracker with the configured components
            Tracker.Instance.Start(emitter, subject, clientSession, trackerNameSpace, _appId, encodeBase64, true, CreateDesktopContext, null, null, _logger);

            // Setup happens only while the instance exists and has not started, so repeat calls
            // after a successful start do nothing.
            _logger.Info("ANALYTICS LOGGING - SETUP");
        }
    }

    /// <summary>
    /// Stops the Snowplow tracker and flushes all pending tracking data.
    /// </summary>
    public void StopTracker()
    {
        // Flush comes before Stop so queued events get a send attempt before the emitter shuts
        // down.
        Tracker.Instance.Flush();
        Tracker.Instance.Stop();

        // Whatever is still in storage after the flush is deleted, so unsent events are dropped
        // rather than kept for the next run.
        var items = _storage.TakeLast(_storage.TotalItems);
        _storage.Delete(items.Select(i => { return i.Id; } ).ToList());
    }

    /// <summary>
    /// Tracks an analytics event using the Snowplow tracker.
    /// </summary>
    /// <param name="preEventData">The object containing event data</param>
    /// <param name="schema">The schema URI describing the event structure</param>
    /// <param name="contextData">List of additional context data for the event</param>
    public void TrackAnalyticsEvent(object? preEventData, string? schema, List<IContext> contextData)
    {
        // Ensure tracking is enabled and an instance exists that has started
        if ((Tracker.Instance?.Started ?? false) && AnalyticsTrackingEnabled && preEventData != null)
        {
            // Build the event with provided data and context
            var payLoad = new SelfDescribing()
                .SetEventData(
                    new SelfDescribingJson(schema, preEventData))
                .SetCustomContext(contextData)
                .Build();

            // Run tracking on a background task to prevent blocking the main thread
            Task.Run(() =>
            {
                // Tracking failures are swallowed, so an event lost here leaves no trace for the
                // caller.
                try
                {
                    Tracker.Instance.Track(payLoad);
                }
                catch (Exception) // catch any exception due to tracking issues
                {
                }
            });
        }
    }

    /// <summary>
    /// Creates a context object with desktop-related information.
    /// </summary>
    private static DesktopContext CreateDesktopContext()
    {
        // Built fresh for each call, so every event carries the current OS and processor details.
        return new DesktopContext()
            .SetOsIs64Bit(Environment.Is64BitOperatingSystem)
            .SetOsServicePack(Environment.OSVersion.ServicePack)
            .SetOsType(Environment.OSVersion.Platform.ToString())
            .SetOsVersion(Environment.OSVersion.VersionString)
            .SetDeviceProcessorCount(Environment.ProcessorCount)
            .Build();
    }

    /// <summary>
    /// Custom HTTP POST method for sending tracking data.
    /// </summary>
    /// <param name="collectorUri">URI of the data collector</param>
    /// <param name="postData">Data payload in string format</param>
    /// <param name="oversize">Indicates if payload size is larger than accepted</param>
    /// <param name="itemIds">List of item IDs related to the payload</param>
    /// <returns>Request result indicating status and any other necessary details</returns>
    private RequestResult HttpPost(string collectorUri, string postData, bool oversize, List<string> itemIds)
    {
        // The body is sent as UTF-8 with the tracker's standard POST content type.
        var postContent = new StringContent(postData, Encoding.UTF8, Constants.POST_CONTENT_TYPE);

        // The send runs on a separate task and the status code is returned as a task, so the
        // emitter decides when to wait for it.
        var statusCodeTask = Task.Factory.StartNew(() =>
        {
            try
            {
                // A client is fetched and disposed for every batch, so the provider must hand out
                // a new instance each time.
                using (var client = _httpClientProvider.GetClient())
                {
                    return (int)client.PostAsync(collectorUri, postContent).Result.StatusCode;
                }
            }
            catch
            {
                // -1 marks a failed send, whether the error came from the provider or the network.
                return -1;
            }
        });

        // The item ids are passed back so the emitter can match the result to the stored events it
        // covers.
        return new RequestResult
        {
            IsOversize = oversize,
            StatusCodeTask = statusCodeTask,
            ItemIds = itemIds
        };
    }
}

/// <summary>
/// Accepts every log call and discards it. It is used when no logger is supplied.
/// </summary>
internal class DebugLogger : ILogger
{
    public void Error(string message, Exception e)
    {
    }

    public void Info(string message)
    {
    }

    public void Warn(string message, Exception e = null)
    {
    }
}
