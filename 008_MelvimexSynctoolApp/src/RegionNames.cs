/*
 * UI region name constants; nameof makes each value equal its member name, so renaming a member
 * also changes its string.
 */
namespace Melvimex.Synctool.App
{
    static class RegionNames
    {
        public const string MainContent = nameof(MainContent);
        public const string MainOverlay = nameof(MainOverlay);
        public const string SettingDetails = nameof(SettingDetails);
    }
}
