/*
 * Maps the configured API address to a short backend label by checking for substrings in its
 * lowercased form; the address is read from the options monitor's current value on every call.
 */
namespace Melvimex.Internal.Utils;

using Microsoft.Extensions.Options;
using Melvimex.Configuration;

public class BackendNameResolver
{
    private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

    public BackendNameResolver(IOptionsMonitor<SystemConfiguration> systemConfiguration)
    {
        _systemConfiguration = systemConfiguration;
    }

    public string Resolve()
    {
        var api = _systemConfiguration.CurrentValue.MelvimexApi.ToLower();
        // The order of the checks decides ties: an address containing both "qa" and "com" gives
        // "QA", and one matching none of the four gives an empty string.
        if(api.Contains("qa"))
        {
            return "QA";
        }
        else if (api.Contains("localhost"))
        {
            return "LOCAL";
        }
        else if (api.Contains("org"))
        {
            return "ORG";
        }
        else if(api.Contains("com"))
        {
            return "COM";
        }

        return string.Empty;
    }
}
