// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
namespace Snowplow.Tracker
{
    /// <summary>Fixed values of the tracker protocol used by the stand-in.</summary>
    public static class Constants
    {
        /// <summary>Media type of a POST body (the charset is given separately).</summary>
        public const string POST_CONTENT_TYPE = "application/json";

        public const string POST_PATH = "/com.snowplowanalytics.snowplow/tp2";
        public const string GET_PATH = "/i";
        public const string SCHEMA_PAYLOAD_DATA = "iglu:com.snowplowanalytics.snowplow/payload_data/jsonschema/1-0-4";
        public const string SCHEMA_CONTEXTS = "iglu:com.snowplowanalytics.snowplow/contexts/jsonschema/1-0-1";
        public const string SCHEMA_UNSTRUCT_EVENT = "iglu:com.snowplowanalytics.snowplow/unstruct_event/jsonschema/1-0-0";
        public const string SCHEMA_DESKTOP = "iglu:com.snowplowanalytics.snowplow/desktop_context/jsonschema/1-0-0";
        public const string SCHEMA_CLIENT_SESSION = "iglu:com.snowplowanalytics.snowplow/client_session/jsonschema/1-0-1";
        public const string TRACKER_VERSION = "cs-standin-1.0";
    }
}
