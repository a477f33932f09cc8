/*
 * Gathers configuration from the same key path under HKCU and then HKLM, keeping only names that
 * match a SystemConfiguration property. Boolean and LogLevel text is normalized along the way. It
 * then adds an InstallationId from the current-user add-in path, creating and saving a new GUID
 * when none is stored. ReadConfigurationFromRegistry resets the shared dictionary before the
 * readers fill it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Melvimex.Configuration;

namespace Melvimex.Extensions.Configuration.Registry
{
    internal interface IRegistryConfigurationStore
    {
        IDictionary<string, string> ReadConfigurationFromRegistry(string regKeyPath, string currentUserAddinPath);
    }

    internal class RegistryConfigurationStore : IRegistryConfigurationStore
    {
        /// <summary>
        /// Shared accumulator that the protected readers fill; the returned dictionary is this same
        /// instance.
        /// </summary>
        private IDictionary<string, string> _keyValuePairs;
        private readonly IRegistryService _registryService;
        private const string RegistryCurrentUserRoot = "HKCU";
        private const string RegistryLocalMachineRoot = "HKLM";

        public RegistryConfigurationStore(IRegistryService registryService)
        {
            _registryService = registryService;
            _keyValuePairs = new Dictionary<string, string>();
        }

        public IDictionary<string, string> ReadConfigurationFromRegistry(string regKeyPath, string currentUserAddinPath)
        {
            // A fresh dictionary on each load keeps values that were removed from the registry
            // from lingering.
            _keyValuePairs = new Dictionary<string, string>();
            ReadFromRegistry(RegistryCurrentUserRoot, regKeyPath);
            // HKLM is read second, so it wins: "Debug" under HKCU and "Error" under HKLM for the
            // same name yields "Error".
            ReadFromRegistry(RegistryLocalMachineRoot, regKeyPath);
            ReadInstallationId(currentUserAddinPath);
            return _keyValuePairs;
        }

        protected void ReadFromRegistry(string root, string regKeyPath)
        {
            // A blank root or path is skipped without reading anything.
            if (string.IsNullOrWhiteSpace(root) || string.IsNullOrWhiteSpace(regKeyPath))
            {
                return;
            }

            var keyValues = _registryService.GetRegistryKeyValues(root, regKeyPath);

            foreach (var keyValue in keyValues)
            {
                var value = keyValue.Value;

                PropertyInfo property = typeof(SystemConfiguration).GetProperty(keyValue.Key);
                // Registry names that do not match a public SystemConfiguration property are
                // dropped here.
                if (property != null)
                {
                    if (property.PropertyType == typeof(bool))
                    {
                        // "0" and "1" become "False" and "True"; any other text such as "true"
                        // passes through unchanged.
                        if (new string[] { "0", "1" }.Contains(keyValue.Value))
                        {
                            value = (keyValue.Value == "1").ToString();
                        }
                    }

                    if (property.PropertyType == typeof(LogLevel))
                    {
                        LogLevel logLevel;
                        // Enum.TryParse accepts names like "Warning" or numbers like "3"; anything
                        // else goes through the alias table.
                        if (!Enum.TryParse(keyValue.Value, out logLevel))
                        {
                            logLevel = TranslateLogLevel(keyValue.Value);
                        }

                        value = logLevel.ToString();
                    }

                    // Overwriting instead of calling Add avoids a duplicate-key exception when
                    // HKCU already supplied the name.
                    if (_keyValuePairs.Keys.Contains(keyValue.Key))
                    {
                        _keyValuePairs[keyValue.Key] = value;
                    }
                    else
                    {
                        _keyValuePairs.Add(keyValue.Key, value);
                    }
                }
            }
        }

        protected void ReadInstallationId(string currentUserAddinPath)
        {
            if (string.IsNullOrWhiteSpace(currentUserAddinPath))
            {
                return;
            }

            // The installation id is always read from the current-user hive, whatever hive the
            // main configuration came from.
            var keyValues = _registryService.GetRegistryKeyValues(RegistryCurrentUserRoot, currentUserAddinPath);

            // try get key, after value the registry
            keyValues.TryGetValue("InstallationId", out var value);

            // if we dont have a value we need to create one
            if (string.IsNullOrWhiteSpace(value))
            {
                value = Guid.NewGuid().ToString();
                // Saving the new GUID means later loads reuse the same id instead of generating
                // another.
                _registryService.CreateRegistryKey(RegistryCurrentUserRoot, currentUserAddinPath, "InstallationId", value);
            }

            _keyValuePairs.Add("InstallationId", value);
        }

        /// <summary>
        /// Maps short level names after trimming and lower-casing, so " Fatal " gives Critical and
        /// "info" gives Information; unrecognized text defaults to Information.
        /// </summary>
        private LogLevel TranslateLogLevel(string level)
        {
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

                default:
                    return LogLevel.Information;
            }
        }
    }
}
