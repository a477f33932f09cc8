using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using Melvimex.Configuration;
using Melvimex.Extensions.Logging;

namespace Melvimex.Extensions.Configuration.Xml
{
    /// <summary>
    /// <see cref="ConfigurationProvider"/> for XML configuration.
    /// </summary>
    internal class XmlConfigurationProvider : ConfigurationProvider
    {
        /// <summary>
        /// Store is injected so loading and saving can be replaced without touching the file
        /// system.
        /// </summary>
        private readonly IXmlConfigurationStore _store;
        private readonly XmlConfigurationSource _source;

        private ILogger _logger => PreApplicationHostLogger.Instance<XmlConfigurationProvider>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlConfigurationProvider"/>.
        /// </summary>
        /// <param name="source"><see cref="XmlConfigurationSource"/> that created this instance of the provider.</param>
        /// <param name="store">Storage to use for loading/saving the configuration. Must not be null.</param>
        public XmlConfigurationProvider(XmlConfigurationSource source, IXmlConfigurationStore store)
        {
            _source = source;
            _store = store;

            // Subscribes to a process-wide singleton and never unsubscribes, so every built
            // provider saves on each change.
            SystemConfigurationManager.Instance.Changed += SystemConfigurationManager_Changed;
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        public override void Load()
        {
            _logger.LogInformation("Start loading configuration from xml.");

            // Both options are checked at load time, not in the builder, because the delegate may
            // leave either unset.
            if (_source.Options.XmlConfigurationPath == null)
                throw new InvalidOperationException("XmlConfigurationPath is not set, make sure to configure options before loading this provider");

            if (_source.Options.CreateIfNotExists == null)
                throw new InvalidOperationException("CreateIfNotExists is not set, make sure to configure options before loading this provider");

            // A null result means the file is absent and creation was not requested; nothing is
            // set in that case.
            var configuration = _store.ReadXmlConfigurationFile(_source.Options.XmlConfigurationPath, _source.Options.CreateIfNotExists.GetValueOrDefault());
            if (configuration == null)
            {
                _logger.LogInformation("xml configuration not found.");
                return;
            }

            Set(configuration);

            // Triggers the reload token so consumers bound to this provider see the newly set
            // values.
            OnReload();

            _logger.LogInformation("Loading configuration from xml complete.");
        }

        /// <summary>
        /// Sets the configuration given the <see cref="Configuration"/>. Basically copies the configuration into the provider.
        /// </summary>
        /// <param name="configuration"></param>
        private void Set(IDictionary<string, string> configuration)
        {
            foreach (var entry in configuration)
            {
                // Keys are prefixed so every XML value lands under the SystemConfiguration
                // section, for example "LogLevel" becomes "SystemConfiguration:LogLevel".
                string key = $"SystemConfiguration:{entry.Key}";

                Set(key, entry.Value);

                _logger.LogTrace($"Set {key} with value \"{entry.Value}\".");
            }
        }

        /// <summary>
        /// Event handler for the SystemConfigurationManager.Changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemConfigurationManager_Changed(object sender, SystemConfigurationChangeEventArgs e)
        {
            Reconfigure(e.Configure);
        }

        private void Reconfigure(Action<Melvimex.Configuration.SystemConfiguration> configure)
        {
            // The change is applied to the shared current instance before saving, so the in-memory
            // settings change even when the save below is skipped or fails.
            Melvimex.Configuration.SystemConfiguration systemConfiguration = SystemConfigurationManager.Instance.Current;
            configure(systemConfiguration);

            _logger.LogInformation("Start saving configuration to xml.");

            //if XMLConfigurationPath is null it is not configured yet, so there is nothing to save to.
            if (_source.Options.XmlConfigurationPath == null)
            {
                _logger.LogWarning("Can't save XML configuration if it's not yet configured and XmlConfigurationPath is null.");

                return;
            }

            // Only IO failures are caught; serializer or permission errors still propagate to
            // whoever raised the Changed event.
            try
            {
                _store.SaveXmlConfigurationFile(_source.Options.XmlConfigurationPath, systemConfiguration);
                _logger.LogInformation("Saving configuration to xml complete.");
            }
            catch (System.IO.IOException ex)
            {
                _logger.LogWarning("Could not save configuration: " + ex.Message, ex);
            }

        }
    }
}
