/*
 * Holds one sync profile's settings and converts them to and from XML. Properties marked
 * XmlIgnore, such as the current path, auto mode, password and safety overrides, exist only at run
 * time and are never written. Properties marked Traversable are the nested settings groups that
 * SettingsTraverser walks when copying or comparing two profiles.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Comparer;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    [System.Serializable]
    public class SyncSettings
    {
        public bool ApplyEmailFilter { get; set; }

        [XmlIgnore]
        public string CurrentPath { get; set; }

        public string EmailFilterText { get; set; }

        [TemplateRemove]
        public string EncryptPasswordCheck { get; set; }

        [TemplateRemove]
        public string EncryptPasswordSalt { get; set; }

        public bool EncryptWithCustomPassword { get; set; }

        [XmlIgnore]
        public bool IsAutoMode { get; set; }

        public bool IsEncrypted { get; set; }

        [XmlIgnore]
        public string Password { get; set; }

        public string ProfileDescription { get; set; }

        public string ProfileName { get; set; }

        public string SourceTargetMapFile { get; set; }

        /// <summary>
        /// A new serializer is built on each call. Only the default XML shape is read here.
        /// </summary>
        public static SyncSettings DeserializeFromString(string data)
        {
            var serializer = new XmlSerializer(typeof(SyncSettings));
            using (TextReader reader = new StringReader(data))
            {
                return serializer.Deserialize(reader) as SyncSettings;
            }
        }

        /// <summary>
        /// Copies this profile's values into an existing instance, so any references the caller
        /// holds to that instance stay valid.
        /// </summary>
        public void CopyTo(SyncSettings other)
        {
            SettingsTraverser.DeepCopy(this, other);
        }

        public List<string> FindChanges(SyncSettings other)
        {
            return SettingsTraverser.FindChanges(this, other);
        }

        /// <summary>
        /// Both serializers are static, built lazily under the lock, and shared by every instance.
        /// Serializers created with attribute overrides are not reused by the framework, so caching
        /// the overridden one avoids building a new serializer on every call.
        /// </summary>
        public string SerializeToString(bool serializeAllUpdateSettings = false)
        {
            lock (_serializerLock)
            {
                XmlSerializer serializer;
                if (serializeAllUpdateSettings)
                {
                    // The overrides clear XmlIgnore on three UpdateSettings properties, so this
                    // serializer also writes those three values, which the default one leaves out.
                    if (_serializerOverridden == null)
                    {
                        var overrides = new XmlAttributeOverrides();
                        var overriddenAttributes = new XmlAttributes();
                        overriddenAttributes.XmlIgnore = false;

                        overrides.Add(typeof(UpdateSettings), nameof(UpdateSettings.UpdateUserSecrets), overriddenAttributes);
                        overrides.Add(typeof(UpdateSettings), nameof(UpdateSettings.DeleteDisabledUsers), overriddenAttributes);
                        overrides.Add(typeof(UpdateSettings), nameof(UpdateSettings.DeleteDisabledGroups), overriddenAttributes);
                        _serializerOverridden = new XmlSerializer(this.GetType(), overrides);
                    }
                    serializer = _serializerOverridden;
                }
                else
                {
                    if (_serializer == null)
                    {
                        _serializer = new XmlSerializer(this.GetType());
                    }
                    serializer = _serializer;
                }

                using (var ms = new MemoryStream())
                {
                    serializer.Serialize(ms, this);
                    // The stream writer emits UTF-8 bytes, so they are decoded as UTF-8.
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        [Traversable]
        public ApiSettings ApiSettings { get; set; } = new ApiSettings();

        /// <summary>
        /// Each new instance gets a fresh GUID. Deserialization replaces it when the XML contains a
        /// ProfileId.
        /// </summary>
        public string ProfileId { get; set; } = System.Guid.NewGuid().ToString();

        [Traversable]
        public ProxySettings ProxySettings { get; set; } = new ProxySettings();

        [Traversable]
        public ReportingSettings ReportingSettings { get; set; } = new ReportingSettings();

        [XmlIgnore]
        public ISafetyOverrides SafetyOverrides { get; set; } = new SafetyOverrides();

        [Traversable]
        public List<SourceSettings> Sources { get; set; } = new List<SourceSettings>();

        [Traversable]
        public UpdateSettings UpdateSettings { get; set; } = new UpdateSettings();

        /// <summary>
        /// These fields are static, so the cached serializers are shared across all instances and
        /// are only used inside the lock.
        /// </summary>
        private static XmlSerializer _serializer;
        private static XmlSerializer _serializerOverridden;
        private static readonly object _serializerLock = new object();
    }
}
