/*
 * Sets process-wide defaults at startup. The culture of new threads and of the application state
 * follows Outlook's UI language. The ServicePointManager TLS protocol is set to TLS 1.2 plus 1.3,
 * and falls back to TLS 1.2 alone when the runtime rejects that combination.
 */
namespace Melvimex.OfficePlugin.Hosting;

using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Net;
using Melvimex;
using Melvimex.OfficePlugin.Addin;

internal class ApplicationInitialization
{
    public const SecurityProtocolType HIGHEST_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls13;
    public const SecurityProtocolType LOWEST_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls12;
    public const SecurityProtocolType PREFERRED_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

    private readonly IAddinModule _addinModule;
    private readonly ILogger _logger;

    public ApplicationInitialization(IAddinModule addinModule, ILogger logger)
    {
        _addinModule = addinModule;
        _logger = logger;
    }

    public void Initialize()
    {
        _logger.LogInformation("Start application initialization.");
        var culture = GetCurrentCultureInfo();

        // When Outlook is not available the culture is null; assigning null to these defaults
        // resets them, so threads use the system culture.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        ApplicationStateInstance.Instance.Value.Culture = culture;

        try
        {
            // Protocol is set to preferred protocol.
            _logger.LogDebug($"Setting 'ServicePointManager.SecurityProtocol' to the prefered '{PREFERRED_SECURITY_PROTOCOL_TYPE}'");
            ServicePointManager.SecurityProtocol = PREFERRED_SECURITY_PROTOCOL_TYPE;
        }
        catch (NotSupportedException ex)
        {
            // The setter throws NotSupportedException when the runtime cannot use the requested
            // flag combination. In that case only Tls12 is requested.
            _logger.LogError(ex, $"'ServicePointManager.SecurityProtocol' could not be set to the preferred '{PREFERRED_SECURITY_PROTOCOL_TYPE}'");

            // Protocol is set to the lowest value that is accepted.
            ServicePointManager.SecurityProtocol = LOWEST_SECURITY_PROTOCOL_TYPE;
            _logger.LogDebug($"Setting 'ServicePointManager.SecurityProtocol' to the lowest accepted '{LOWEST_SECURITY_PROTOCOL_TYPE}'");
        }

        _logger.LogDebug($"'ServicePointManager.SecurityProtocol' is set to '{ServicePointManager.SecurityProtocol}'");

        _logger.LogInformation("Application initialization complete.");
    }

    protected CultureInfo? GetCurrentCultureInfo()
    {
        if (_addinModule.OutlookApp != null)
        {
            // The UI language ID is an LCID, for example 1031 becomes de-DE. An LCID that is not a
            // valid culture makes the CultureInfo constructor throw.
            return new CultureInfo(_addinModule.OutlookApp.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI));
        }

        return null;
    }
}
