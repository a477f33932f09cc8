/*
 * Legacy contract that reports three version strings: the plugin API, backend and backend API
 * versions.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IApiClientFactoryFacade
    {
        string GetPluginApiVersion();
        string GetBackendVersion();
        string GetBackendApiVersion();
    }
}
