namespace Melvimex.Extensions.Analytics.Snowplow
{
    /// <summary>
    /// The add-in's access to the shared analytics tracker.
    /// </summary>
    public interface ITracker
    {
        bool Started { get; }

        void SetupLogger(string apiUrl, string language, int port, bool isHttps, bool encodeBase64, string userAgent, string clientSessionLocation);

        object Flush();

        void Stop();

        object SetUserId(string id);

        void Track(object newEvent, object eventSubject = null);

        void ClearStorage();
    }
}
