/*
 * Supplies remote settings as configuration keys under the "SystemConfiguration:" section. The
 * builder's parameterless Load does nothing, so the fetch only happens when something calls
 * Load(true), as the hosted service does. That call builds a user agent from the options, reads a
 * dictionary through the store, writes it into Data and raises a reload.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Reflection;
using Melvimex.Configuration;
using Melvimex.Extensions.Logging;

namespace Melvimex.Extensions.Configuration.Remote
{
    internal class RemoteConfigurationProvider : ConfigurationProvider
    {
        private readonly IRemoteConfigurationStore _store;
        private readonly RemoteConfigurationSource _source;
        private ILogger _logger => PreApplicationHostLogger.Instance<RemoteConfigurationProvider>();

        public RemoteConfigurationProvider(RemoteConfigurationSource source, IRemoteConfigurationStore store)
        {
            _source = source;
            _store = store;
        }

        /// <summary>
        /// Configuration building calls this overload, so building never makes a network request.
        /// </summary>
        public override void Load()
        {
            Load(false);
        }

        public void Load(bool isEnabled)
        {
            if (!isEnabled)
            {
                return;
            }

            // Only null is caught here; an empty or blank path reaches the store, which returns an
            // empty dictionary, so nothing is set but OnReload still fires.
            if (_source.Options.RemoteConfigurationPath == null)
            {
                _logger.LogWarning($"Remote configuration path is not set. Make sure you configure it before calling Load. Skipping loading configuration from remote.");
                return;
            }

            try
            {
                _logger.LogInformation($"Start loading configuration from remote.");

                var addinConfiguration = new SystemConfiguration
                {
                    AddinHostBitness = _source.Options.AddinHostBitness,
                    AddinHostName = _source.Options.AddinHostName,
                    AddinHostVersion = _source.Options.AddinHostVersion,
                    OSVersion = _source.Options.OSVersion,
                    Is64BitOperatingSystem = _source.Options.Is64BitOperatingSystem,
                    AssemblySemanticVersion = _source.Options.AssemblySemanticVersion,
                    AssemblyInformationalVersion = _source.Options.AssemblyInformationalVersion
                };

                var configuration = _store.ReadRemoteConfiguration(
                    _source.Options.RemoteConfigurationPath,
                    addinConfiguration.MelvimexUserAgent,
                    new RemoteConfigurationWebClientWrapper());

                Set(configuration);
                // Raises the reload token so readers of the configuration pick up the new values.
                OnReload();

                _logger.LogInformation($"Loading configuration from remote complete.");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving any previously loaded values in
                // place.
                _logger.LogError(ex, $"Loading configuration from remote failed with error: {ex.Message}");
            }
        }

        /// <summary>
        /// Each key becomes "SystemConfiguration:&lt;key&gt;", e.g. "Foo" = "1" sets
        /// "SystemConfiguration:Foo" to "1". A key is skipped only if it matches, case-sensitively,
        /// a public property of SystemConfiguration marked IgnoreInRemote; unknown keys are still
        /// set. Keys are added or overwritten, never removed, so keys from an earlier load stay.
        /// </summary>
        private void Set(System.Collections.Generic.IDictionary<string, string> configuration)
        {
            foreach (var config in configuration)
            {
                var propertyInfo = typeof(SystemConfiguration).GetProperty(config.Key);
                if (propertyInfo != null && propertyInfo.GetCustomAttributes(typeof(IgnoreInRemoteAttribute), false).Length > 0)
                {
                    continue;
                }

                var fullName = $"SystemConfiguration:{config.Key}";
                Set($"SystemConfiguration:{config.Key}", config.Value);
                _logger.LogTrace($"Set {fullName} with value \"{config.Value}\".");
            }
        }
    }
}
