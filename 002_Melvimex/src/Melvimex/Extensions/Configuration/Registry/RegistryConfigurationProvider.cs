using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Melvimex.Configuration;
using Melvimex.Extensions.Logging;

namespace Melvimex.Extensions.Configuration.Registry
{
    /// <summary>
    /// Registry based configuration provider
    /// </summary>
    internal class RegistryConfigurationProvider : ConfigurationProvider
    {
        /// <summary>
        /// Resolved on each access rather than injected, because the provider runs before the
        /// application host and its logging exist.
        /// </summary>
        private ILogger _logger => PreApplicationHostLogger.Instance<RegistryConfigurationProvider>();

        private readonly IRegistryConfigurationStore _store;
        private readonly RegistryConfigurationSource _source;

        /// <summary>
        /// Instantiates a new <see cref="RegistryConfigurationProvider"/>.
        /// </summary>
        /// <param name="source">The source settings.</param>
        /// <param name="store">The Store to load the configuration from.</param>
        public RegistryConfigurationProvider(RegistryConfigurationSource source, IRegistryConfigurationStore store)
        {
            _source = source;
            _store = store;
        }

        /// <summary>
        /// Loads the configuration from the registry key at <see cref="RegistryConfigurationOptions.RegistryKeyPath"/>.
        /// </summary>
        public override void Load()
        {
            _logger.LogInformation("Start loading configuration from registry.");

            // Both paths are checked before any registry access, so a misconfigured builder fails
            // on Load without reading or writing anything.
            if (_source.Options.RegistryKeyPath == null)
            {
                throw new InvalidOperationException("Registry key path is not set, make sure to configure options before loading this provider");
            }

            if (_source.Options.CurrentUserAddinPath == null)
            {
                throw new InvalidOperationException("Current user addin path is not set, make sure to configure options before loading this provider");
            }

            // The store returns one flattened dictionary in which machine-wide values already
            // override per-user ones and the installation identifier is included.
            var data = _store.ReadConfigurationFromRegistry(_source.Options.RegistryKeyPath, _source.Options.CurrentUserAddinPath);
            Set(data);
            // Raises the change token so configuration consumers bound to the previous data reload
            // after this load.
            OnReload();

            _logger.LogInformation("Loading configuration from registry complete.");
        }

        /// <summary>
        /// Sets the configuration from the registry.
        /// Foreach Value from the registry search for a matching SystemConfiguration parameter and set it.
        /// </summary>
        /// <param name="configuration"></param>
        private void Set(IDictionary<string, string> configuration)
        {
            foreach (var configValue in configuration)
            {
                // A registry value with no matching SystemConfiguration property is still copied;
                // only properties marked IgnoreInRegistry are skipped.
                var property = typeof(SystemConfiguration).GetProperty(configValue.Key);

                if (property != null)
                {
                    var ignoreParametersAttributeList = property.GetCustomAttributes(typeof(IgnoreInRegistryAttribute), false);

                    if (ignoreParametersAttributeList.Length > 0)
                    {
                        continue;
                    }
                }

                // Every value is placed under the SystemConfiguration section, so a registry value
                // named "Foo" becomes the key "SystemConfiguration:Foo".
                var key = $"SystemConfiguration:{configValue.Key}";

                Set(key, configValue.Value);

                // Values are written to the trace log verbatim, including the installation
                // identifier.
                _logger.LogTrace($"Set {key} with value \"{configValue.Value}\".");
            }
        }
    }
}
