// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Snowplow.Tracker.Logging;
using Snowplow.Tracker.Queues;

namespace Snowplow.Tracker.Endpoints
{
    /// <summary>
    /// The collector: POST sends batches of events as {"schema": payload_data, "data": [...]} to
    /// /com.snowplowanalytics.snowplow/tp2, GET sends one event per request as a query string to /i.
    /// A batch stays under the byte limit; a single event over it is sent alone and marked oversize.
    /// The host may be a bare host name or a full URL (its scheme and port then win).
    /// </summary>
    public class SnowplowHttpCollectorEndpoint
    {
        private static readonly HttpClient SharedClient = new HttpClient();

        private readonly Uri _baseUri;
        private readonly HttpMethod _method;
        private readonly Func<string, string, bool, List<string>, RequestResult> _postMethod;
        private readonly Func<string, RequestResult> _getMethod;
        private readonly int _byteLimitPost;
        private readonly int _byteLimitGet;
        private readonly ILogger _logger;

        public SnowplowHttpCollectorEndpoint(string host, HttpProtocol protocol = HttpProtocol.HTTP, int? port = null, HttpMethod method = HttpMethod.GET,
            Func<string, string, bool, List<string>, RequestResult> postMethod = null, Func<string, RequestResult> getMethod = null,
            int byteLimitPost = 40000, int byteLimitGet = 40000, ILogger l = null)
        {
            var hasScheme = host.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || host.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            var builder = new UriBuilder(hasScheme ? host : (protocol == HttpProtocol.HTTPS ? "https://" : "http://") + host);
            var explicitPort = hasScheme && new Uri(host).Authority.Contains(":");
            if (port.HasValue && port.Value > 0 && !explicitPort)
                builder.Port = port.Value;
            builder.Path = method == HttpMethod.POST ? Constants.POST_PATH : Constants.GET_PATH;
            _baseUri = builder.Uri;
            _method = method;
            _postMethod = postMethod ?? DefaultPost;
            _getMethod = getMethod ?? DefaultGet;
            _byteLimitPost = byteLimitPost;
            _byteLimitGet = byteLimitGet;
            _logger = l;
        }

        public string CollectorUri => _baseUri.ToString();

        /// <summary>Starts the requests for the items; each result's StatusCodeTask completes when its request does.</summary>
        public List<RequestResult> Send(List<QueueItem> items)
        {
            var sentTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            foreach (var item in items)
                item.Payload["stm"] = sentTimestamp;
            return _method == HttpMethod.POST ? SendPost(items) : SendGet(items);
        }

        private List<RequestResult> SendPost(List<QueueItem> items)
        {
            var results = new List<RequestResult>();
            var batch = new List<QueueItem>();
            var batchSize = 0;
            foreach (var item in items)
            {
                var size = Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(item.Payload));
                if (size + 100 > _byteLimitPost)
                {
                    results.Add(Post(new List<QueueItem> { item }, true));
                    continue;
                }
                if (batch.Count > 0 && batchSize + size + 100 > _byteLimitPost)
                {
                    results.Add(Post(batch, false));
                    batch = new List<QueueItem>();
                    batchSize = 0;
                }
                batch.Add(item);
                batchSize += size + 1;
            }
            if (batch.Count > 0)
                results.Add(Post(batch, false));
            return results;
        }

        private RequestResult Post(List<QueueItem> batch, bool oversize)
        {
            var body = new JObject
            {
                ["schema"] = Constants.SCHEMA_PAYLOAD_DATA,
                ["data"] = new JArray(batch.Select(i => JObject.FromObject(i.Payload)))
            }.ToString(Formatting.None);
            _logger?.Info("Sending " + batch.Count + " event(s) to " + _baseUri);
            return _postMethod(_baseUri.ToString(), body, oversize, batch.Select(i => i.Id).ToList());
        }

        private List<RequestResult> SendGet(List<QueueItem> items)
        {
            var results = new List<RequestResult>();
            foreach (var item in items)
            {
                var query = string.Join("&", item.Payload.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
                var uri = _baseUri + "?" + query;
                var result = _getMethod(uri);
                result.IsOversize = Encoding.UTF8.GetByteCount(uri) > _byteLimitGet;
                result.ItemIds = new List<string> { item.Id };
                results.Add(result);
            }
            return results;
        }

        private RequestResult DefaultPost(string collectorUri, string postData, bool oversize, List<string> itemIds)
        {
            return new RequestResult
            {
                IsOversize = oversize,
                ItemIds = itemIds,
                StatusCodeTask = Request(() => SharedClient.PostAsync(collectorUri, new StringContent(postData, Encoding.UTF8, Constants.POST_CONTENT_TYPE)))
            };
        }

        private RequestResult DefaultGet(string uri)
        {
            return new RequestResult { StatusCodeTask = Request(() => SharedClient.GetAsync(uri)) };
        }

        private Task<int> Request(Func<Task<HttpResponseMessage>> send)
        {
            return Task.Run(async () =>
            {
                try
                {
                    using (var response = await send().ConfigureAwait(false))
                        return (int)response.StatusCode;
                }
                catch (Exception e)
                {
                    _logger?.Warn("Request to the collector failed", e);
                    return -1;
                }
            });
        }
    }
}
