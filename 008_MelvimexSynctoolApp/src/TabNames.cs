/*
 * Result tab name constants for added, changed, disabled and removed groups and users, plus user
 * secrets; nameof makes each value equal its member name, so renaming a constant also changes the
 * tab name it produces.
 */
namespace Melvimex.Synctool.App
{
    static class TabNames
    {
        public const string TabGroupsAdded = nameof(TabGroupsAdded);
        public const string TabGroupsChanged = nameof(TabGroupsChanged);
        public const string TabGroupsDisabled = nameof(TabGroupsDisabled);
        public const string TabGroupsRemoved = nameof(TabGroupsRemoved);
        public const string TabUsersAdded = nameof(TabUsersAdded);
        public const string TabUsersChanged = nameof(TabUsersChanged);
        public const string TabUsersDisabled = nameof(TabUsersDisabled);
        public const string TabUsersRemoved = nameof(TabUsersRemoved);
        public const string TabUsersSecrets = nameof(TabUsersSecrets);
    }
}
