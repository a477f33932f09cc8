// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Snowplow.Tracker.Endpoints
{
    /// <summary>Result of one request to the collector: the HTTP status (-1 when the send failed) and the stored items it carried.</summary>
    public class RequestResult
    {
        /// <summary>The request carried a single event larger than the byte limit; it is not retried.</summary>
        public bool IsOversize { get; set; }

        public Task<int> StatusCodeTask { get; set; }

        public List<string> ItemIds { get; set; }
    }

    public enum HttpProtocol
    {
        HTTP,
        HTTPS
    }

    public enum HttpMethod
    {
        GET,
        POST
    }
}
