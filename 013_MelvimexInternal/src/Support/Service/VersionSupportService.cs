/*
 * Answers whether a product version is still supported, in three steps. It fetches the
 * unsupported-versions data from the provider, lets the validator judge the version against that
 * data in the given language, and asks the plugin caller whether an update exists.
 * CheckCurrentVersion supplies the assembly's semantic version from system configuration.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration;
using Melvimex.Internal.Properties;
using Melvimex.Internal.Support.Model;
using Melvimex.Internal.Support.Provider.Contracts;
using Melvimex.Internal.Support.Service.Contracts;
using Melvimex.Internal.Support.Validator.Contracts;

namespace Melvimex.Internal.Support.Service
{
    public class VersionSupportService : IVersionSupportService
    {
        private readonly IUnsupportedVersionsProvider _unsupportedVersionsProvider;
        private readonly IVersionSupportValidator _versionSupportValidator;
        private readonly IPluginCaller _pluginCaller;

        public VersionSupportService(
            IUnsupportedVersionsProvider unsupportedVersionsProvider,
            IVersionSupportValidator versionSupportValidator,
            IPluginCaller pluginCaller
        )
        {
            _unsupportedVersionsProvider = unsupportedVersionsProvider;
            _versionSupportValidator = versionSupportValidator;
            _pluginCaller = pluginCaller;
        }

        public async Task<VersionCheckResult> CheckVersion(string productVersion, string lang = "")
        {
            try
            {
                var unsupportedVersionDto = await _unsupportedVersionsProvider.Get();

                var validationResult = _versionSupportValidator.Validate(unsupportedVersionDto, productVersion, lang);

                // Compared with true, so only an explicit true marks an update as available.
                var updateAvailable = _pluginCaller.CheckForUpdates() == true;

                return new VersionCheckResult(productVersion, validationResult, updateAvailable);
            }
            catch
            {
                return null;
            }
        }

        public async Task<VersionCheckResult> CheckCurrentVersion(string lang = "")
        {
            var result = await CheckVersion(SystemConfigurationManager.Instance.Get().AssemblySemanticVersion, lang);
            return result;
        }
    }
}
