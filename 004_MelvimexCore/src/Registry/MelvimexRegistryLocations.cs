/*
 * Registry subkey paths for the plugin's secrets and settings; neither names a hive, and both end
 * in a backslash.
 */
namespace Melvimex.Core.Registry
{
    public static class MelvimexRegistryLocations
    {
        public const string MelvimexSecrets = @"Software\Melvimex\OfficePlugin\Secrets\";
        public const string MelvimexSettings = @"Software\Melvimex\OfficePlugin\Settings\";
    }
}
