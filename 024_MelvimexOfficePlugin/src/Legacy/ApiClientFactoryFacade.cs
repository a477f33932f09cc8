namespace Melvimex.OfficePlugin.Legacy;

using System;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Version;

/// <summary>
/// The About dialog's versions: the backend API version the add-in is built for, and the backend's
/// version and API version as its version resource answers them (null when it gives no body).
/// </summary>
[Obsolete("DO NOT USE! Only here for legacy reasons.")]
internal class ApiClientFactoryFacade : IApiClientFactoryFacade
{
    private readonly IApiClientFactory _apiClientFactory;

    public ApiClientFactoryFacade(IApiClientFactory apiClientFactory)
    {
        _apiClientFactory = apiClientFactory;
    }

    public string GetPluginApiVersion() => Melvimex.Common.Resources.MelvimexApiVersion;

    public string GetBackendVersion() => GetVersion()?.BackendVersion;

    public string GetBackendApiVersion() => GetVersion()?.ApiVersion;

    /// <summary>
    /// Runs on a pool thread and waits there, so that a caller on the UI thread doesn't block its own continuation.
    /// </summary>
    private GetOKContent GetVersion()
    {
        var client = (ApiClient)_apiClientFactory.Create();
        return Task.Run(() => client.Version.Get()).GetAwaiter().GetResult().ContentOK;
    }
}
