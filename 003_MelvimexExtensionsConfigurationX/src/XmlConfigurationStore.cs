/*
 * Reads and writes the XML file behind the provider. A read flattens every element below a
 * SystemConfiguration element into a name-to-text dictionary and normalizes values of
 * LogLevel-typed properties. A save serializes a SystemConfiguration object back to the path. The
 * provider calls read from Load and save after a change event.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace Melvimex.Extensions.Configuration.Xml
{
    internal interface IXmlConfigurationStore
    {
        IDictionary<string, string> ReadXmlConfigurationFile(string configurationPath, bool createIfNotExists);
        void SaveXmlConfigurationFile(string configurationPath, Melvimex.Configuration.SystemConfiguration systemConfiguration);
    }

    internal class XmlConfigurationStore : IXmlConfigurationStore
    {
        public IDictionary<string, string> ReadXmlConfigurationFile(string configurationPath, bool createIfNotExists)
        {
            // Stays null only when the file is missing and creation is off; the provider treats
            // null as not found and stops, while an empty dictionary still goes on to a reload.
            IDictionary<string, string> configuration = null;

            if (createIfNotExists)
            {
                // A bare file name has no directory part and skips folder creation.
                var dir = Path.GetDirectoryName(configurationPath);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
            }
            else if (File.Exists(configurationPath) == false)
                return configuration;

            // With creation on, a missing file is created empty and then takes the zero-length
            // branch.
            using (FileStream fs = new FileStream(configurationPath, createIfNotExists ? FileMode.OpenOrCreate : FileMode.Open, FileAccess.Read))
            {
                if (fs.Length > 0)
                {
                    try
                    {
                        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                        using (XmlReader reader = XmlReader.Create(fs, settings))
                        {
                            // Nested descendants become keys too, each valued by its full inner
                            // text; a repeated element name makes ToDictionary throw, which, like
                            // malformed XML, ends in the catch with an empty dictionary.
                            configuration = XDocument.Load(reader).Descendants("SystemConfiguration").Descendants().ToDictionary(element => element.Name.ToString(), element => ProcessValue(element.Name.ToString(), element.Value));
                        }
                    }
                    catch
                    {
                        configuration = CreateDefault();
                    }
                }
                else
                {
                    configuration = CreateDefault();
                }
            }

            return configuration;
        }

        public void SaveXmlConfigurationFile(string configurationPath, Melvimex.Configuration.SystemConfiguration systemConfiguration)
        {
            XmlAttributeOverrides attributeOverrides = new XmlAttributeOverrides();
            XmlAttributes attributes = new XmlAttributes { XmlIgnore = true };

            var props = typeof(Melvimex.Configuration.SystemConfiguration).GetProperties();
            foreach (var prop in props)
            {
                // A property whose current value is null gets an XmlIgnore override, so the
                // serializer leaves it out of the file.
                var value = prop.GetValue(systemConfiguration);
                if (value == null)
                {
                    attributes.XmlElements.Add(new XmlElementAttribute(prop.Name));
                    attributeOverrides.Add(typeof(Melvimex.Configuration.SystemConfiguration), prop.Name, attributes);
                }
            }

            // FileMode.Create truncates an existing file, so it holds only what is serialized now.
            using (FileStream fs = new FileStream(configurationPath, FileMode.Create, FileAccess.ReadWrite))
            {
                XmlSerializer s = new XmlSerializer(typeof(Melvimex.Configuration.SystemConfiguration), attributeOverrides);
                s.Serialize(fs, systemConfiguration);
            }
        }

        private IDictionary<string, string> CreateDefault()
        {
            var configuration = new Dictionary<string, string>();
            return configuration;
        }

        private string ProcessValue(string key, string value)
        {
            // A key matching no SystemConfiguration property leaves prop null and passes through
            // unchanged.
            PropertyInfo prop = typeof(Melvimex.Configuration.SystemConfiguration).GetProperty(key);
            if (prop?.PropertyType == typeof(LogLevel))
            {
                // The parse is case-sensitive and accepts numbers, so "Warning" or "3" give
                // Warning, while "warning" falls to TranslateLogLevel.
                if (!Enum.TryParse<LogLevel>(value, out LogLevel logLevel))
                    logLevel = TranslateLogLevel(value);

                value = logLevel.ToString();
            }

            return value;
        }

        private LogLevel TranslateLogLevel(string level)
        {
            // Unlisted text such as "trace" falls back to Information.
            switch (level.Trim().ToLower())
            {
                case "debug":
                    return LogLevel.Debug;
                case "info":
                    return LogLevel.Information;
                case "warning":
                    return LogLevel.Warning;
                case "error":
                    return LogLevel.Error;
                case "fatal":
                    return LogLevel.Critical;
            }

            return LogLevel.Information;
        }
    }
}
