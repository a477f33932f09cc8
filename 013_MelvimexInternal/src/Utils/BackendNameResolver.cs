/*
 * Maps the configured Melvimex API address to a short backend label by case-insensitive substring
 * tests. The monitor's current value is read on every call, so a reloaded configuration changes
 * the result without recreating the resolver.
 */
using Microsoft.Extensions.Options;
using Melvimex.Configuration;

namespace Melvimex.Internal.Utils
{
    public class BackendNameResolver
    {
        public BackendNameResolver(IOptionsMonitor<SystemConfiguration> systemConfiguration)
        {
            _systemConfiguration = systemConfiguration;
        }

        public string Resolve()
        {
            var melvimexApiUri = _systemConfiguration.CurrentValue.MelvimexApi.ToLower();

            if (melvimexApiUri.Contains("qa"))
            {
                return "QA";
            }
            else if (melvimexApiUri.Contains("localhost"))
            {
                return "LOCAL";
            }
            else if (melvimexApiUri.Contains("org"))
            {
                return "ORG";
            }
            else if (melvimexApiUri.Contains("com"))
            {
                return "COM";
            }
            else
            {
                return string.Empty;
            }
        }

        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
    }
}
