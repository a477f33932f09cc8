/*
 * Bundles the server endpoints and related settings that identify one service deployment: API,
 * signing API, web app, websocket and analytics addresses, plus fallback hosts.
 */
namespace           Melvimex.Internal.Models;

public class MelvimexURLs
{
    /// <summary>
    /// Analytics is described by address, port and an HTTPS flag held separately, not as a single
    /// URL.
    /// </summary>
    public string   AnalyticsApiUrl     { get; }
    public int      AnalyticsPort       { get; }
    public string   ApiUrl              { get; }
    public string   SignApiUrl          { get; }
    public string   WebApp              { get; }
    public bool     IsAnalyticsHttps    { get; }
    public string   WebsocketUrl        { get; }
    public string   MelvimexIslandId      { get; }
    public string   ApiFallbackHost     { get; }
    public string   SignApiFallbackHost { get; }

    /// <summary>
    /// Each argument is stored unchanged in its get-only property, so an instance cannot change
    /// after construction; no value is checked or parsed.
    /// </summary>
    public MelvimexURLs(
        string apiUrl,
        string signApiUrl,
        string webApp,
        string websocketUrl,
        string analyticsApiUrl,
        int analyticsPort,
        bool isAnalyticsHttps,
        string melvimexIslandId,
        string apiFallbackHost,
        string signApiFallbackHost)
    {
        this.ApiUrl = apiUrl;
        this.SignApiUrl = signApiUrl;
        this.WebApp = webApp;
        this.WebsocketUrl = websocketUrl;
        this.AnalyticsApiUrl = analyticsApiUrl;
        this.AnalyticsPort = analyticsPort;
        this.IsAnalyticsHttps = isAnalyticsHttps;
        this.MelvimexIslandId = melvimexIslandId;
        this.ApiFallbackHost = apiFallbackHost;
        this.SignApiFallbackHost = signApiFallbackHost;
    }
}
