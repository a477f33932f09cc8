/*
 * Loads the application settings from an XML file the first time Settings is read, and writes them
 * back on SaveSettings. When the file is missing, cannot be read or deserializes to null, a
 * default ApplicationSettings is created and saved at once. SaveSettings serializes into an
 * XmlDocument, writes it to the settings path if the folder check passes, and then publishes
 * AppSettingsChangedEvent. Initialize must run before Settings or SaveSettings, since both log
 * through _logger. The event aggregator may be null, as silent mode passes, and then nothing is
 * published.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Prism.Events;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.App.Services
{
    class AppSettingsService : IAppSettingsService
    {
        /// <summary>
        /// A successful load is cached through the ?? assignment here; the default path in
        /// LoadSettings assigns _settings itself before returning.
        /// </summary>
        public ApplicationSettings Settings => _settings ?? (_settings = LoadSettings());

        private ISyncLogger _logger;
        private IEventAggregator _eventAggregator;

        private ApplicationSettings _settings;

        public void Initialize(ISyncLogger logger, IEventAggregator eventAggregator)
        {
            _logger = logger;
            _eventAggregator = eventAggregator;
        }

        public void SaveSettings()
        {

            try
            {
                _logger.Log("Start serializing application settings", ESyncLogLevel.Debug);
                var doc = new XmlDocument();

                var serializer = new XmlSerializer(_settings.GetType());
                using (var ms = new MemoryStream())
                {
                    serializer.Serialize(ms, _settings);
                    // Rewinds the stream so doc.Load reads the XML that Serialize just wrote.
                    ms.Position = 0;
                    doc.Load(ms);

                    // If the folder cannot be created or fails the permission check, nothing is
                    // written, but the change event below is still published.
                    if (GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(SyncGlobalConstants.ApplicationSettingsPath)))
                    {
                        doc.Save(SyncGlobalConstants.ApplicationSettingsPath);
                    }
                    ms.Close();

                    _eventAggregator?.GetEvent<AppSettingsChangedEvent>().Publish(_settings);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so callers cannot tell whether
                // the file was saved.
                _logger.LogError("Failed serializing application settings", ex, ESyncLogLevel.Warning);
            }
        }

        private ApplicationSettings LoadSettings()
        {
            if (File.Exists(SyncGlobalConstants.ApplicationSettingsPath))
            {
                try
                {
                    _logger.Log("Start deserializing application settings", ESyncLogLevel.Debug);
                    using (var reader = File.OpenRead(SyncGlobalConstants.ApplicationSettingsPath))
                    {
                        var serializer = new XmlSerializer(typeof(ApplicationSettings));
                        var settings = serializer.Deserialize(reader) as ApplicationSettings;

                        if (settings != null)
                        {
                            return settings;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("Failed deserializing application settings", ex, ESyncLogLevel.Warning);
                }

            }
            // _settings must be set before SaveSettings, which serializes _settings and would fail
            // on null.
            _settings = new ApplicationSettings();
            SaveSettings();

            return _settings;
        }
    }
}
